/*
 * Clip data for a character facial-expression clip: the target facial expression plus hidden
 * settings for the expression being blended from.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CineCharacterExpressionBehaviour : PlayableBehaviour
{
    [HideInInspector]
    public FacialExpression.Settings fromExpression;

    [Tooltip("Setting this to null will 'clear' the current facial expression.\nYou should NOT try to blend with a null expression.")]
    public FacialExpression facialExpression;

    //Called when the owning graph starts playing
    public override void OnGraphStart(Playable playable)
    {
    }
}
