/*
 * Character brain for cinematics. On enable it builds a state machine holding only
 * CineMoveToState, plus an empty parameter queue, and each tick advances the machine and then
 * blends facial expression settings. Callers move it with CinematicMoveTo, which switches the
 * machine straight into the move state. They steer the expression blend by setting the From and To
 * expressions, the two percent bounds and the attention value. Pointer and blink methods forward
 * highlight effects to every material controller.
 */
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

[CharacterWizard("Character_", "Cine")]
public class CinematicCharacter : CharacterBehaviour
{
    [Header("CinematicCharacter")]
    [HideInInspector] public SimpleInstancedMaterialControl[] materialControlers;

    #region  Faciale expression lerp state

    [Space(6)]
    protected FacialExpression facialExpressionFrom = null;
    protected FacialExpression facialExpressionTo = null;

    protected float toPercent;

    protected float currentAttention;
    protected float fromPercent = 1f;
    /// <summary>
    /// Stays at -1 until CinematicMoveTo receives a positive speed. Nothing here resets it
    /// afterwards, so later moves given no speed reuse the last one.
    /// </summary>
    private float cineSpeed = -1.0f;
    #endregion

    public override void OnActionFinished() { }

    public override float Speed
    {
        get
        {
            return (cineSpeed > 0f) ? cineSpeed : base.Speed;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // prepare the states machine
        _machine = new Prime31.StateKit.SKStateMachine<CharacterBehaviour>(this, null);
        _machine.addState(new CineMoveToState());
        _stateQueue = new Queue<BaseParam>();

        // When the intro is skipped, the look-at target is set to the camera point right away.
        if (LevelScheduler.skipIntro)
            SetLookAtCamera();
    }

    public override void CinematicMoveTo(Vector3 position, float speed = -1.0f)
    {
        if (speed > 0f)
        {
            cineSpeed = speed;
        }
        CineMoveToParam p = new CineMoveToParam(position, NavmeshPoint.SpaceParam.WorldSpace);
        // Changes state directly and bypasses _stateQueue, so the move starts without waiting for
        // queued parameters.
        _machine.changeState(p);
    }

    protected override void Tick()
    {
        _machine.update(Time.deltaTime);

        // do th facial expression lerp frame per frame
        if (facialExpressionFrom && facialExpressionTo)
        {
            // Blending runs only while both expressions are set, and
            // StopLerpBetweenFromToExpressions clears them to halt it. InverseLerp clamps: with
            // toPercent 0 and fromPercent 1, an attention of 0.25 gives 0.25 and 1.5 gives 1. The
            // To settings are passed first.
            Character.SetCurrentFacialExpressionSettings(FacialExpression.Settings.Lerp(facialExpressionTo.settings, facialExpressionFrom.settings, Mathf.InverseLerp(toPercent, fromPercent, currentAttention)));
        }
    }

    public void SetAttention(float attention)
    {
        currentAttention = attention;
    }

    public void SetFacialExpressionFrom(FacialExpression facialExpression)
    {
        facialExpressionFrom = facialExpression;
    }

    public void SetFacialExpressionTo(FacialExpression facialExpression)
    {
        facialExpressionTo = facialExpression;
    }

    public void StopLerpBetweenFromToExpressions()
    {
        facialExpressionFrom = null;
        facialExpressionTo = null;
    }

    public void SetFromPercent(float from)
    {
        fromPercent = from;
    }

    public void SetToPercent(float to)
    {
        toPercent = to;
    }

    public void OnPointerEnter()
    {
        GameParameters p = ScriptableObjectSingleton<GameParameters>.Instance;
        int i = materialControlers.Length;
        // Counts down from Length-1 to 0, visiting each controller once; an empty array does
        // nothing.
        while (--i >= 0)
        {
            materialControlers[i].FadeInEmission(p.materialHighlightEmission, p.materialHighlightFadeSpeed);
        }
    }

    public void OnPointerExit()
    {
        GameParameters p = ScriptableObjectSingleton<GameParameters>.Instance;
        int i = materialControlers.Length;
        while (--i >= 0)
        {
            materialControlers[i].FadeOutEmission(p.materialHighlightEmission, p.materialHighlightFadeSpeed);
        }
    }

    public void HighlightBlink()
    {
        int i = materialControlers.Length;
        while (--i >= 0)
        {
            materialControlers[i].HighlightBlink();
        }
    }

    public virtual void StopHighlightBlink()
    {
        int i = materialControlers.Length;
        while (--i >= 0)
        {
            materialControlers[i].StopHighlightBlink();
        }
    }
}
