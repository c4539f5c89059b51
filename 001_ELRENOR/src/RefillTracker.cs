using System.Linq;
using static ELRENOR.GameEventSystem;

public class RefillTracker : CountingDataObjectiveTracker
{
	[UnityEngine.SerializeField]
	private string[] buttonNames;

	protected override void InitInternal()
	{
		base.InitInternal();
		using (Context(this))
		{
			Events.restock.AddListener(OnRestock);
		}
	}

	private void OnRestock(Restock restock)
	{
		// No restock names are specified, we count every restock
		// Restock names are specified, we count restocks with same names on same itemButtons
		bool matchAllRestocks = (buttonNames != null && buttonNames.Length > 0);
		// With no names, every restocked unit counts, e.g. quantity 3 on 2 buttons counts 6.
		int count = matchAllRestocks ? 0 : restock.quantity * restock.itemButtons.Count;
		if (matchAllRestocks)
		{
			foreach (var itemButton in restock.itemButtons)
			{
				// Restock name as been specified, check it is the same
				if (buttonNames.Contains(itemButton.name))
				{
					int availableRestocks = itemButton.maxQuantity - itemButton.CurrentQuantity;
					// Each named button counts at most the room it had left, so over-filling is
					// not counted.
					count += UnityEngine.Mathf.Min(restock.quantity, availableRestocks);
				}
			}
		}
		if (count > 0)
		{
			Count(count);
		}
	}

	public override void ShutDown()
	{
		UnregisterFromAllEvents(this);
	}
}
