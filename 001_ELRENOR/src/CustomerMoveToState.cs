/*
 * Customer version of the shared move state. It clears the waiting animation as the move begins
 * and moves the luggage to the right hand when walking starts. On arrival at a Station it sets
 * that station's waiting animation and tells the station the customer came. If a cinematic is
 * playing at arrival, that notice and OnActionFinished are held back, and update retries Arrived
 * each frame instead of moving until the cinematic ends.
 */
using System;
using UnityEngine;

public class CustomerMoveToState : MoveToState {

    protected Customer _customer;
    private bool delayedArrived;

	public CustomerMoveToState()
	{}

	public override void begin()
	{
		_customer = _context as Customer;
        delayedArrived = false;
        base.begin();
        _customer.SetCurrentWaitingAnimation(null, false);
	}

    protected override void OnStartMoving()
    {
        base.OnStartMoving();
        ELRENOR.GameEventSystem.Events.customerStartedMoving.Invoke(_customer);
        _customer.ChangeLuggageParent(_customer.Character.rightHand);
    }

    void clientStartsMoving(ICharacterDestination destination)
    {
    }

	protected override void Arrived()
	{
		base.Arrived();

		Station obj = myParam._destination as Station;
        if(obj != null)
            _customer.SetCurrentWaitingAnimation(obj.customerWaitingAnimation, true);
        
        if (ELRENOR.Singleton<LevelScheduler>.Instance.IsPlayingCinematic())
        {
            // While delayed, update no longer calls base.update, so the character stays still, and
            // the retried Arrived also runs base.Arrived a second time.
            delayedArrived = true;
            return;
        }
        else
        {
            if (obj != null)
                obj.CustomerHasArrived(_customer);
        }
        _context.OnActionFinished();
	}

    public override void update(float deltaTime)
    {
        if (delayedArrived)
        {
            if (ELRENOR.Singleton<LevelScheduler>.Instance.IsPlayingCinematic())
            {
                return;
            }
            Arrived();
            delayedArrived = false;
        }
        else
        {
            base.update(deltaTime);
        }
    }

    /// <summary>
    /// Reports MoveToState as its type, so type checks treat this like any other move.
    /// </summary>
    public override Type GetStateType()
    {
        return typeof(MoveToState);
    }
}
