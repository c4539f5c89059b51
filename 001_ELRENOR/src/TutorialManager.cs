/*
 * Registers CheckProducts as a listener for the lootToInventory game event when enabled, inside a
 * GameEventSystem context for this object.
 */
using UnityEngine;
using ELRENOR;
using UnityEngine.Events;

public class TutorialManager : AutoSingleton<TutorialManager>
{

	void OnEnable()
	{
        using (GameEventSystem.Context(this))
        {
			var eventss = GameEventSystem.Events;
			eventss.lootToInventory.AddListener(CheckProducts);
		}
	}

	void CheckProducts(LootAndInventorySlot slot)
	{
		
	}

	public void SummonPopup()
    {
	}

}
