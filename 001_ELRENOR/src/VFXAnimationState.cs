/*
 * An animator state behaviour that destroys its parent VFX and canvas when the state exits, so
 * parentVFX must be assigned before then.
 */
using UnityEngine;

public class VFXAnimationState : StateMachineBehaviour
{
    [HideInInspector]
    public VFXUI parentVFX;
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Animations.AnimatorControllerPlayable controller)
    {
        parentVFX.DestroyVFXAndCanvas();
        base.OnStateExit(animator, stateInfo, layerIndex, controller);
    }
}
