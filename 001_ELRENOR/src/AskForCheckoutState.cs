/*
 * Keeps a customer waiting at the checkout. On begin it shows the checkout balloon, starts the
 * mood timers from the checkout station's parameters and turns the customer to face the camera.
 * Each update, once mood is dead, the customer leaves the checkout queue, drops its queued states
 * and walks to the farthest exit point.
 */
using UnityEngine;

using Prime31.StateKit;
using ELRENOR;
using ELRENOR.Core;

public class AskForCheckoutParam : ParamForState<AskForCheckoutState>
{
}

public class AskForCheckoutState : CharacterState
{
    protected Customer _customer;

    public AskForCheckoutState() : base() { }

    public override void begin()
    {
        base.begin();
        _customer = _context as Customer;
        _customer.CreateStationBalloon( CheckoutStation.Instance.parameters );

        _customer.mood.SetStateToBeforeMoodDropping( CheckoutStation.Instance.parameters.beforeCustomerMoodDroppingDuration, CheckoutStation.Instance.parameters.customerMoodDroppingDuration );
        _customer.SetLookAtCamera();
    }

    public override void OnDeselected()
    { }
    public override void OnSelected()
    { }

    public override void update( float deltaTime )
    {
        // Mood death is the only exit this state triggers itself. Its selection callbacks are
        // empty, so clicks do nothing here.
        if ( _customer.mood.IsDead() ) {
            CheckoutStation.Instance.RemoveCustomerFromQueue( _customer );
            _context.ClearStateQueue();
            MoveToParam moveParams = new MoveToParam( new NavmeshPoint( CustomerSpawner.GetFarthestExitPoint( _context, true ), NavmeshPoint.SpaceParam.WorldSpace ) );
            _machine.changeState( moveParams );
        }
    }
}
