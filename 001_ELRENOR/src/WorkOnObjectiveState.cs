using System.Collections;
using ELRENOR;
using UnityEngine;

/// <summary>
/// Work state for objectives, where the objective button drives the length of the work instead of
/// the animation.
/// </summary>
public class WorkOnObjectiveState : WorkState<BaseObjective>
{
    protected override IEnumerator WaitForEndOfWork()
    {
        Character character = _context.Character;

        //not yield because its very important for the characters rotation that hes aiming before useing UpdateTargetPoint
        myParam.timedAnimation.StartPlayOn(character);

        //every objetive handle the animation start and duration until stop is call
        yield return myParam.button.Work(_context);

        // The looping animation is stopped only once the objective's own work coroutine has ended.
        yield return myParam.timedAnimation.Stop(character);

    }

    /// <summary>
    /// Objective work can never be interrupted.
    /// </summary>
    public override bool IsInteruptible ()
    {
        return false;
    }
}
