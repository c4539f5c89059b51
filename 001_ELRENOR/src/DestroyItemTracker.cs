/*
 * Fails the objective once the number of products destroyed in the inventory exceeds
 * dontDestroyMoreThan; the count restarts at each Init.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

internal class DestroyItemTracker : DataObjectiveTracker
{
	[SerializeField]
	private int dontDestroyMoreThan;
	private int destroyCount;
	protected override void InitInternal()
	{
		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.productDestroyedInInventory.AddListener(new UnityAction<Inventory.Slot>(this.OnDestroySlot));
		}
		this.destroyCount = 0;
	}
	private void OnDestroySlot(Inventory.Slot dummy)
	{
		this.destroyCount++;
		// With a limit of 2, the third destruction ends in failure; with 0, the first one does.
		if (this.destroyCount > this.dontDestroyMoreThan)
		{
			this.End(false);
		}
	}
	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}
}
