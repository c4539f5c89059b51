/*
 * Animator state behaviour that raises loadingScreenOpened when its state exits, signalling that
 * the open animation has ended.
 */
using UnityEngine;
using ELRENOR;

public class LoadingOpenState : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameEventSystem.Events.loadingScreenOpened.Invoke();
    }
}
