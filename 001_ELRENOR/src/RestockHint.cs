/*
 * Hint that points the player to the restock button for an item that ran out. Each consumed item
 * that leaves its button unavailable, and is not a delivery, queues a hint with its Restock and
 * the current level time. The oldest queued hint sets when the hint appears and which button it
 * highlights. Restock events drop hints for the restocked items, and the hint is hidden when the
 * restocked source had hints and none remain. Restock buttons are collected at start of shift.
 */
using ELRENOR;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RestockHint : GameHint
{
	#region Protected Fields

	protected List<RestockButton> restockButtons = new List<RestockButton>();
	protected List<Hint> futureHints = new List<Hint>();

	#endregion Protected Fields

	#region Protected Types

	protected class Hint
	{
		#region Fields

		public ItemButton emptyItemButton;
		public Restock restocker;
		/// <summary>
		/// Level time when the item ran out; the hint appears restockHintAppearanceDelay after it.
		/// </summary>
		public int startedAtLevelTime;

		#endregion Fields

		public Hint(ItemButton emptyItemButton, Restock restocker, int startedAtLevelTime)
		{
			this.emptyItemButton = emptyItemButton;
			this.restocker = restocker;
			this.startedAtLevelTime = startedAtLevelTime;
		}
	}

	#endregion Protected Types

	public const int defaultPriority = 100;

	#region Public Properties

	public override int Priority
	{
		get { return defaultPriority; }
	}

	#endregion Public Properties

	#region Protected Properties

	protected override int showHintAtLevelTime
	{
		get
		{
			if (futureHints.Count < 1)
			{
				return 0;
			}

			// An item emptied at 12000 with a delay of 3000 gives 15000; an empty queue gives 0.
			return futureHints[0].startedAtLevelTime + ScriptableObjectSingleton<GameParameters>.Instance.restockHintAppearanceDelay;
		}
	}

	#endregion Protected Properties

	#region Public Methods

	public override void OnEnable()
	{
		base.OnEnable();

		using (GameEventSystem.Context(this))
		{
			var activeEvents = GameEventSystem.Events;

			activeEvents.startOfShift.AddListener(OnStartOfShift);
			activeEvents.consumeItem.AddListener(OnConsumeItem);
			activeEvents.restock.AddListener(OnRestock);
		}
	}

	#endregion Public Methods

	#region Protected Methods

	protected void OnStartOfShift(LevelComposition levelCompo)
	{
		restockButtons.Clear();
		restockButtons.AddRange(FindObjectsOfType<RestockButton>());

		futureHints.Clear();
	}

	protected void OnConsumeItem(ItemButton itemButton)
	{
		// Reacts only when the item is no longer available; a null button is ignored.
		if (!itemButton || itemButton.IsAvailable())
		{
			return;
		}

		if (itemButton.Delivery)
		{
			return;
		}

		// Throws if no collected restock button lists this item.
		var restocker = FindRestockerOfItem(itemButton);
		var newHint = new Hint(itemButton, restocker.restock, LevelScheduler.levelTime);

		futureHints.Add(newHint);
	}

	protected void OnRestock(Restock restocker)
	{
		if (restocker == null)
		{
			return;
		}

		// Checked before the removals below, since they may remove these very hints.
		var contains = false;
		foreach (var hint in futureHints)
		{
			if (hint.restocker == restocker)
			{
				contains = true;
				break;
			}
		}

		foreach (var c in restocker.itemButtons)
		{
			RemoveAllHintsContaining(c);
		}

		if (!contains)
		{
			return;
		}

		// Removes any remaining hints for this restocker. A hide is requested only when the queue
		// is empty; otherwise the next oldest hint stays.
		RemoveAllHintsContaining(restocker);
		if (!WantToShowHint())
		{
			Singleton<HintManager>.Instance.RequestHideHint(this);
		}
	}

	public override bool WantToShowHint()
	{
		return futureHints.Count > 0;
	}

	public override GameButton GetGameButtonHint()
	{
		if (futureHints.Count < 1)
		{
			return null;
		}

		return futureHints[0].restocker.parentButton;
	}

	/// <summary>
	/// Removes one match, then recurses on the changed list and breaks out of the foreach. The
	/// break matters because changing a List during foreach makes its enumerator throw on the next
	/// step. Each match costs one level of recursion.
	/// </summary>
	protected void RemoveAllHintsContaining(Restock restocker)
	{
		foreach (var hint in futureHints)
		{
			if (hint.restocker == restocker)
			{
				futureHints.Remove(hint);
				RemoveAllHintsContaining(restocker);
				break;
			}
		}
	}

	protected void RemoveAllHintsContaining(ItemButton itemButton)
	{
		foreach (var hint in futureHints)
		{
			if (hint.emptyItemButton == itemButton)
			{
				futureHints.Remove(hint);
				RemoveAllHintsContaining(itemButton);
				break;
			}
		}
	}

	protected RestockButton FindRestockerOfItem(ItemButton itemButton)
	{
		foreach (var restockButton in restockButtons)
		{
			// The first collected restock button that lists the item wins.
			if (restockButton.restock.itemButtons.Contains(itemButton))
			{
				return restockButton;
			}
		}

		throw new Exception("No RestockButton able to restock ItemButton '" + itemButton + "'");
	}

	#endregion Protected Methods
}
