/*
 * Delivery-man version of the move state: it moves like any MoveToState, ends the action on
 * arrival so the next queued state starts, and reports its type as MoveToState.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class DeliveryManMoveToState : MoveToState
{
	protected DeliveryMan _deliveryMan;

	public DeliveryManMoveToState()
	{}

	public override void begin()
	{
        base.begin();
        _deliveryMan = _context as DeliveryMan;
    }
	protected override void Arrived()
	{
		base.Arrived();
		_context.OnActionFinished();
	}

	public override Type GetStateType()
	{
		return typeof( MoveToState );
	}
}
