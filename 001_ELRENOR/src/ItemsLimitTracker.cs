/*
 * Fails the objective whenever adding an item leaves the hero's inventory with more filled slots
 * than max. With the default of 1, a second filled slot fails it.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

internal class ItemsLimitTracker : DataObjectiveTracker
{
	[SerializeField]
	private int max = 1;
	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}
	protected override void InitInternal()
	{
		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.productAddedToInventory.AddListener(new UnityAction<Inventory.Slot>(this.OnAddItemToInventory));
		}
	}
	private void OnAddItemToInventory(Inventory.Slot slot)
	{
		Hero hero = Hero.Instance;
		// Without a hero or an inventory, the addition is ignored.
		if (!hero)
		{
			return;
		}
		Inventory inventory = hero.Inventory;
		if (inventory == null)
		{
			return;
		}
		int filledSlots = inventory.CountFilledSlot();
		if (filledSlots > this.max)
		{
			this.End(false);
		}
	}
}
