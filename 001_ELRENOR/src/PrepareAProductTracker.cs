/*
 * Counts one for each product added to the inventory, listening from InitInternal until ShutDown
 * unregisters everything.
 */
using System.Linq;
using ELRENOR;
using UnityEngine.Events;

public class PrepareAProductTracker : CountingDataObjectiveTracker
{
	[UnityEngine.SerializeField]
	private Product[] products;

	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	protected override void InitInternal()
	{
		base.InitInternal();
		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.productAddedToInventory.AddListener(OnProductCreated);
		}
	}

	private void OnProductCreated(Inventory.Slot slot)
	{
		// With no products configured, every added product counts.
		if (products == null
		    || products.Length == 0
		    || products.Contains(slot.product))
		{
			Count(1);
		}
	}
}
