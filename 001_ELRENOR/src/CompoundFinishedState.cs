using UnityEngine;

public class CompoundFinishedState : StateMachineBehaviour
{
    public CompoundBalloon parentBalloon;
    
    private bool hasClosed;

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // Closes once at 90% of the state so the balloon is gone before the animation ends; the
        // flag stops repeat closes on later frames.
        if (animatorStateInfo.normalizedTime >= 0.9f && !hasClosed)
        {
            parentBalloon.CloseBalloon();
            hasClosed = true;
        }
        
        base.OnStateUpdate(animator, animatorStateInfo, layerIndex);
    }
}
