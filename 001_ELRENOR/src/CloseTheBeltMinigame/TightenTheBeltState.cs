/*
 * On entering this state, it asks the belt to start tightening with a callback. When the belt
 * reports that it is tightened, the callback fires the tightened trigger, which moves the animator
 * on.
 */
using UnityEngine;

namespace CloseTheBeltMinigame
{
    public class TightenTheBeltState : CloseTheBeltState
    {
        /// <summary>
        /// Stored on entry so that OnTightened, which is called back later, can set the trigger.
        /// </summary>
        private Animator animator;
        [SerializeField] private string tightenedTrigger = "tightened";

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            this.animator = animator;
            _context.Belt.StartTighten(OnTightened);
        }

        private void OnTightened()
        {
            animator.SetTrigger(tightenedTrigger);   
        }
    }
}
