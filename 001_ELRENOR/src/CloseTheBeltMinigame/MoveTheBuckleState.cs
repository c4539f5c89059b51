/*
 * On entering this state, it asks the belt to start moving the buckle and passes a callback. When
 * the belt reports the buckle locked, the callback fires the locked trigger, which advances the
 * animator.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CloseTheBeltMinigame
{
    public class MoveTheBuckleState : CloseTheBeltState
    {
        /// <summary>
        /// Cached because BuckleLocked runs later, outside OnStateEnter, and needs it.
        /// </summary>
        private Animator animator;
        [SerializeField] private string lockedTrigger = "locked";

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            this.animator = animator;
            _context.Belt.StartMovingBuckle(BuckleLocked);
        }

        private void BuckleLocked()
        {
            animator.SetTrigger(lockedTrigger);
        }
    }
}
