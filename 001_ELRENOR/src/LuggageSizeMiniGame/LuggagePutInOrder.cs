/*
 * Animator state that waits until every tap object on the luggage is tapped and then fires
 * "rotate".
 */
using UnityEngine;

namespace LuggageSizeMiniGame
{
    public class LuggagePutInOrder: LuggageState
    {
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Runs every frame, so the trigger is set again on each update until the Animator
            // leaves this state.
            if (_context.AnyObjectToTap())
            {
                return;
            }
            animator.SetTrigger("rotate");
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
        }
    }
}
