/*
 * Hint that points to a free station for the selected customer when that customer is asking for a
 * station. It appears stationAskedHintAppearanceDelay after the selection time. Deselecting clears
 * the selection and asks the hint manager to hide the hint. The selection is also reset on enable
 * and at start of shift.
 */
using ELRENOR;
using UnityEngine;

public class StationAskedHint : GameHint
{
	protected Customer selectedCustomer;
	protected int customerSelectedAtLevelTime;

	public const int defaultPriority = 90;

	public override int Priority
	{
		get { return defaultPriority; }
	}

	#region Protected Properties

	protected override int showHintAtLevelTime
	{
		get
		{
			return customerSelectedAtLevelTime + ScriptableObjectSingleton<GameParameters>.Instance.stationAskedHintAppearanceDelay;
		}
	}

	#endregion Protected Properties

	public override void OnEnable()
	{
		base.OnEnable();

		using (GameEventSystem.Context(this))
		{
			var activeEvents = GameEventSystem.Events;

			activeEvents.startOfShift.AddListener(OnStartOfShift);
			activeEvents.customerSelected.AddListener(OnCustomerSelected);
			activeEvents.customerDeselected.AddListener(OnCustomerDeselected);
		}

		selectedCustomer = null;
	}

	protected void OnStartOfShift(LevelComposition levelCompo)
	{
		selectedCustomer = null;
	}

	protected void OnCustomerSelected(Customer customer)
	{
		// Reselecting the same customer keeps the original selection time, so the delay is not
		// restarted.
		if (!customer || selectedCustomer == customer)
		{
			return;
		}

		// Customers not asking for a station are ignored, and any earlier selection stays.
		if (!customer.IsAskingForStation())
		{
			return;
		}

		selectedCustomer = customer;
		customerSelectedAtLevelTime = LevelScheduler.levelTime;
	}

	protected void OnCustomerDeselected(Customer customer)
	{
		// Any deselection clears the current selection, even one for a different customer.
		if (!customer || !selectedCustomer)
		{
			return;
		}

		selectedCustomer = null;
		Singleton<HintManager>.Instance.RequestHideHint(this);
	}

	public override GameButton GetGameButtonHint()
	{
		return FindAvailableStationForSelectedCustomer();
	}

	protected GameButton FindAvailableStationForSelectedCustomer()
	{
		if (!selectedCustomer)
		{
			return null;
		}

		#region Find an available station which params match thoses of the customer
		// The best station for the customer's requested parameters is returned only if it is free.
		Station station = Station.GetBestAvailableStationWithParameters(selectedCustomer.IsAskingForWhichStation());
		if (station.IsFree())
		{
			return station;
		}
		return null;
		#endregion Find an available station which params match thoses of the customer
	}

	public override bool WantToShowHint()
	{
		// Uses Unity's object-to-bool conversion, so a destroyed customer or station counts as
		// none.
		return (selectedCustomer && FindAvailableStationForSelectedCustomer());
	}
}
