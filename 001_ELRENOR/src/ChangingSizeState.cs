/*
 * Animator state behaviour that broadcasts the pause menu's size progress, as a 0–1 value, on
 * every state update and once more on exit.
 */
using UnityEngine;
using ELRENOR;
using UnityEngine.UI;
using TMPro;

public class ChangingSizeState : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnSizeChange( stateInfo );
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnSizeChange( stateInfo );
    }

    static void OnSizeChange(AnimatorStateInfo stateInfo)
    {
        // Clamping keeps a looping or finished state inside 0–1; with positive speed the value is
        // inverted, so 0.25 progress sends 0.75.
        float normalized = Mathf.Clamp01(stateInfo.normalizedTime);
        if (stateInfo.speed > 0)
        {
            normalized = 1 - normalized;
        }
        GameEventSystem.Events.pauseMenuChangeSize.Invoke(normalized);
    }

}
