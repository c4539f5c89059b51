/*
 * Hero version of the move state, which announces movement through game events. Start and stop
 * carry the destination. Arrival raises heroArrivedAtDestination, which WaitForHeroState listens
 * to, and heroArrivdAtPoint with the whole param, then finishes the action. A mistake raises
 * heroMistake.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using ELRENOR;

public class HeroMoveToState : MoveToState
{
    public HeroMoveToState()
    {}

    public override void begin()
    {
        // myParam is read here because heroStartsMoving fires before base.begin, which would
        // otherwise be the one to assign it.
        myParam = baseParam as MoveToParam;
        GameEventSystem.Events.heroStartsMoving.Invoke(myParam._destination);
        base.begin();
    }

    public override void end()
    {
        base.end();

        GameEventSystem.Events.heroStoppedMoving.Invoke(myParam._destination);
    }

    protected override void Arrived()
    {
        base.Arrived();

        GameEventSystem.Events.heroArrivedAtDestination.Invoke(myParam._destination);
        GameEventSystem.Events.heroArrivdAtPoint.Invoke(myParam);

        _context.OnActionFinished();
    }

    protected override void OnMistake()
    {
        base.OnMistake();
        GameEventSystem.Events.heroMistake.Invoke( null );
    }

    public override Type GetStateType()
    {
        return typeof(MoveToState);
    }
}
