/*
 * Declares animator state bases bound to the check mini-game windows. The victory state calls
 * OnGameCompleted when it is entered and OnGameFinished when it exits, through the window held in
 * _context.
 */
using CheckLobby;
using UnityEngine;

namespace CheckLobby
{
    internal abstract class CheckState : BaseMinigameState<CheckMinigameWindow>
    {
    }
}

namespace CheckInMinigame
{
    internal class CheckInState : BaseMinigameState<CheckInMiniGameWindow>
    {
    }

    internal class CheckInVictoryState : CheckInState
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _context.OnGameFinished();
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _context.OnGameCompleted();
        }
    }
}
