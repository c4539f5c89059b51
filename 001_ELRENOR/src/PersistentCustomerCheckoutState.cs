/*
 * Checkout for a persistent customer, who stays at its spawn station. It faces the station and
 * plays its waiting animation, then after half a second raises customerHeartCheckedout once per
 * heart, spaced by oneHeartCheckoutDuration, and finally calls OnAllHeartsCheckedOut. Unlike the
 * regular checkout, it waits for no hero and does not move the customer away.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;

public class PersistentCustomerCheckoutState : CharacterState
{
	protected PersistentCustomerCheckoutParam myParams;
	protected PersistentCustomer _customer;

	public PersistentCustomerCheckoutState()
	{}

	public override void begin()
	{
        base.begin();

		myParams = baseParam as PersistentCustomerCheckoutParam;

        _customer = _context as PersistentCustomer;

        _customer.SetLookAt(_context.Character.transformCached.position + _customer.SpawnStation.customerPoints[0].WorldDirection, false);
        _customer.SetCurrentWaitingAnimation(_customer.SpawnStation.customerWaitingAnimation);

        StartCoroutine(CheckoutCoroutine());
    }

    IEnumerator CheckoutCoroutine()
    {
        // WaitForSeconds follows Unity's scaled game time, unlike the level-duration waits used
        // between hearts.
        yield return new WaitForSeconds(0.5f);

        // Total hearts are read after the delay, so any change in those half seconds counts.
        int heartsToPop = _customer.mood.GetTotalHearts();
        for (int i = 0; i < heartsToPop; i++)
        {
            GameEventSystem.Events.customerHeartCheckedout.Invoke(_customer);
            yield return new WaitForDurationInLevel(ScriptableObjectSingleton<GameParameters>.Instance.oneHeartCheckoutDuration);
        }

        _customer.OnAllHeartsCheckedOut();
    }

    public override void OnSelected() { }

    public override void OnDeselected() { }
}
