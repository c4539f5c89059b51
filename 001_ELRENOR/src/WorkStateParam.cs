/*
 * Parameters for work states: the target button plus a timed animation, which WorkState plays as
 * the length of the work.
 */
using Prime31.StateKit;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

/// <summary>
/// Base for Service and Restock worker state.
/// </summary>
public class WorkStateParam<T> : ParamForState<WorkState<T>> where T : GameButton
{
    public readonly T button;
    public TimedAnimation timedAnimation;

    public WorkStateParam( T gButton )
    {
        button = gButton;
    }
}

public class StationWorkStateParam : WorkStateParam<Station>
{
    public Customer customer;
    public StationWorkStateParam( Station gButton ) : base( gButton ) { }

    /// <summary>
    /// Equal only when both the customer and the station match. For example, the same station with
    /// two different customers is not equal.
    /// </summary>
    public override bool Equals( object obj )
    {
        var aParam = obj as StationWorkStateParam;
        if (aParam == null)
        {
            return false;
        }

        if (customer != aParam.customer)
        {
            return false;
        }

        return button == aParam.button;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}

public class WorkOnObjectiveStateParam : WorkStateParam<BaseObjective>
{
    public WorkOnObjectiveStateParam( BaseObjective objective ) : base( objective )
    {
        stateType = typeof( WorkOnObjectiveState );
        // Objective params take their work animation from the objective itself.
        timedAnimation = objective.workAnimation;
    }
}

public class ReceiveDeliveryStateParam : WorkStateParam<DeliveryObjective>
{
    /// <summary>
    /// Sets neither stateType nor timedAnimation.
    /// </summary>
    public ReceiveDeliveryStateParam(DeliveryObjective objective) : base(objective)
    { }
}
