/*
 * Character state for a customer riding the lift. begin freezes the customer's mood and announces
 * the work animation. A coroutine then plays it, waits a delay from LiftStation, and adds the
 * customer to the station's outroQueue.
 */
using ELRENOR;
using ELRENOR.Core;
using System.Collections;
using UnityEngine;

public class LiftTreatmentParams : ParamForState<LiftTreatmentState>
{
    public CustomerParameters.Order order;

    public LiftTreatmentParams(CustomerParameters.Order order)
    {
        this.order = order;
    }
}

public class LiftTreatmentState : CharacterState
{
    protected LiftTreatmentParams myParams;
    protected Customer _customer;

    #region State lifecycle methods
    public override void begin()
    {
        base.begin();
        // The state expects LiftTreatmentParams whose order service is a LiftTreatment; otherwise
        // the as casts yield null and the animation lookup throws.
        myParams = baseParam as LiftTreatmentParams;
        _customer = _context as Customer;

        TimedAnimation animation = (myParams.order.service as LiftTreatment).customerWorkAnimation;

        _customer.mood.FreezeMood();
        GameEventSystem.Events.customerStartedWork.Invoke(new CustomerAndAnimation { animation = animation, customer = _customer});
        StartCoroutine(Play(animation));
    }

    private IEnumerator Play(TimedAnimation animation)
    {
        yield return animation.PlayOn(_context.Character, 0);

        // Uses WaitForSeconds, so GenerateCustomerLiftDelay is read in seconds.
        yield return new WaitForSeconds(LiftStation.Instance.GenerateCustomerLiftDelay());

        LiftStation.Instance.outroQueue.Add(_customer);
    }

    /// <summary>
    /// Clicks on the customer are ignored during the ride.
    /// </summary>
    public override void OnDeselected()
    { }

    public override void OnSelected()
    { }
    #endregion
}
