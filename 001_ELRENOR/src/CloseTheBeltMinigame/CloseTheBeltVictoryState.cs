/*
 * Entering the victory animator state marks the game as completed. Leaving that state marks it as
 * finished, so completion is always reported before finishing.
 */
using UnityEngine;

namespace CloseTheBeltMinigame
{
    public class CloseTheBeltVictoryState : CloseTheBeltState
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
