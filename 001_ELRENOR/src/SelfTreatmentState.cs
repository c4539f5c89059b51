/*
 * Character state in which a customer performs its own service. An instant service completes at
 * once; otherwise the customer's mood is frozen, a work-started event fires, and the service's
 * work animation plays before completion. Completion raises a work-finished event, raises mood for
 * non-automatic services, and validates the current order.
 */
using System.Collections;
using UnityEngine;
using ELRENOR;

public class SelfTreatmentState : CharacterState
{
    protected SelfTreatmentParam myParams;

    protected Customer _customer;

    public override void begin()
    {
        base.begin ();

        // Both as-casts give null if the state was begun with a different parameter or context
        // type.
        myParams = baseParam as SelfTreatmentParam;
        _customer = _context as Customer;

        TimedAnimation anim = (myParams.order.service as SelfTreatment).customerWorkAnimation;

        bool instant = (myParams.order.service as SelfTreatment).IsInstant;
        if(instant)
        {
            OnStateCompeleted();
        }
        else
        {
            _customer.mood.FreezeMood();

            GameEventSystem.Events.customerStartedWork.Invoke(new CustomerAndAnimation
            {
                animation = anim,
                customer = _customer,
            });

            StartCoroutine(Play(anim));
        }
    }

    IEnumerator Play(TimedAnimation animation)
    {
        // Waits for the work animation to finish before completing.
        yield return animation.PlayOn(_context.Character, 0);

        OnStateCompeleted();
    }

    void OnStateCompeleted()
    {
        GameEventSystem.Events.customerFinishedWork.Invoke(_customer);

        if(!_customer.currentOrder.service.IsAutomatic)
        {
            _customer.mood.IncreaseMood(CustomerMood.MoodSource.Station);
        }

        _customer.ValidateCurrentOrder();
    }

    public override void OnDeselected()
    {
        
    }

    public override void OnSelected()
    {
        
    }


}
