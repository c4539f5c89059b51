/*
 * Final state of the trolley game: entering it reports the game as completed, and leaving it runs
 * the window's finish step.
 */
using UnityEngine;

namespace TrolleyHiddenObject
{
    public class TrolleyHiddenObjectVictory : TrolleyHiddenObjectState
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
