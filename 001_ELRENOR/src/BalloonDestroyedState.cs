using UnityEngine;

/// <summary>
/// Animator state behaviour that tears down a balloon when its destroy state ends.
/// </summary>
public class BalloonDestroyedState : StateMachineBehaviour
{
    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Animations.AnimatorControllerPlayable controller)
    {
        // Without a parent balloon there is no canvas to clean up, so only the animated object
        // itself is destroyed.
        if (parentBalloon == null)
        {
            Destroy(animator.gameObject);
            return;
        }

        parentBalloon.DestroyBalloonAndCanvas();
        
        base.OnStateExit(animator, stateInfo, layerIndex, controller);
    }

    /// <summary>
    /// Set from outside; may be null.
    /// </summary>
    public Balloon parentBalloon;
}
