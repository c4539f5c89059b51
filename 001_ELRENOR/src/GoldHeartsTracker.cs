/*
 * Counts, through the base counting tracker, each customer who checks out in a golden mood. Its
 * listener is added after the base setup at Init and removed at ShutDown.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

public class GoldHeartsTracker : CountingDataObjectiveTracker
{
	private void OnCheckOut(Customer customer)
	{
		if (customer.mood.IsGolden())
		{
			this.Count(1);
		}
	}
	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}
	protected override void InitInternal()
	{
		base.InitInternal();
		using (GameEventSystem.Context(this))
		{
			GameEventSystem.Events.customerCheckout.AddListener(new UnityAction<Customer>(this.OnCheckOut));
		}
	}
}
