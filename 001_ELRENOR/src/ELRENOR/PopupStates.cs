/*
 * Animator state behaviours that link a window's animation states to BaseWindow's hooks, plus two
 * empty PropertyAttribute markers. Entering the closed state calls OnClosing and leaving it calls
 * OnClosed. Entering the opened state calls OnOpening and leaving it calls OnOpened. Only the
 * opened-state exit checks that the animator, the GameObject and the window still exist before
 * calling into them.
 */
using UnityEngine;

namespace ELRENOR
{
    public class BaseWindowClosedState : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            BaseWindow window = animator.gameObject.GetComponent<BaseWindow>();
            window.OnClosing();
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // OnClosed may destroy the window's GameObject, so nothing here runs after it apart
            // from the base call.
            animator.gameObject.GetComponent<BaseWindow>().OnClosed();
            base.OnStateExit(animator, stateInfo, layerIndex);
        }
    }

    public class BaseWindowOpenedState : StateMachineBehaviour
    {
        /// <summary>
        /// Only forwards to the base implementation.
        /// </summary>
        public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
        {
            base.OnStateMachineExit(animator, stateMachinePathHash);
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            BaseWindow window = animator.gameObject.GetComponent<BaseWindow>();
            window.OnOpening();
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!animator)
            {
                return;
            }

            if (!animator.gameObject)
            {
                return;
            }

            BaseWindow window = animator.gameObject.GetComponent<BaseWindow>();

            if (window)
            {
                window.OnOpened();
            }
        }
    }

    public class BaseWindowAttribute : PropertyAttribute
    {
    }

    public class BaseWindowOptionAttribute : PropertyAttribute
    {
    }
}
