/*
 * Fails the objective when a stocked product button is consumed down to zero, limited to the
 * listed source products when any are set. If the level finishes first, the objective succeeds.
 */
using ELRENOR;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class KeepStockedTracker : DataObjectiveTracker
{
	[SerializeField]
	private Product[] sources;
	private void OnLevelFinished()
	{
		this.End(true);
	}
	private void OnConsumeItem(ItemButton itemButton)
	{
		ProductButton productButton = itemButton as ProductButton;
		if (!productButton)
		{
			return;
		}
		// Buttons without stock, or with quantity still above zero, never fail the objective.
		if (!itemButton.hasStock)
		{
			return;
		}
		if (itemButton.CurrentQuantity > 0)
		{
			return;
		}
		// An empty or missing sources list makes every stocked product count.
		if (this.sources == null || this.sources.Length == 0 || this.sources.Contains(productButton.loot.product))
		{
			this.End(false);
		}
	}
	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}
	protected override void InitInternal()
	{
		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.consumeItem.AddListener(new UnityAction<ItemButton>(this.OnConsumeItem));
			events.levelFinished.AddListener(new UnityAction(this.OnLevelFinished));
		}
	}
}
