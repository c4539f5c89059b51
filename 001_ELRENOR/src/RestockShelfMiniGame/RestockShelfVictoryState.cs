/*
 * Final restock state. Entering it calls OnGameCompleted on the window, and leaving it calls
 * OnGameFinished.
 */
using UnityEngine;

namespace RestockShelfMiniGame
{
    public class RestockShelfVictoryState : RestockShelfState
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
