/*
 * Counts quick services whose current order passes both filters, the service list and the station
 * list.
 */
using System.Linq;
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

public class QuickServiceTracker : CountingDataObjectiveTracker
{
	[UnityEngine.SerializeField]
	private Service[] services;
	[SerializeField]
	private StationParameters[] stations;

	protected override void InitInternal()
	{
		base.InitInternal();
		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.quickService.AddListener(OnQuickService);
		}
	}

	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	private void OnQuickService(Customer customer)
	{
		// A filter passes when its array is null or empty, so two empty arrays count every quick
		// service, and a single station counts only that station's orders, whatever the service.
		bool rightService = (services == null
		                     || services.Length == 0
		                     || services.Contains(customer.currentOrder.service));
		bool rightStation = (stations == null
		                     || stations.Length == 0
		                     || stations.Contains(customer.currentOrder.station));
		if (rightService && rightStation)
		{
			Count();
		}
	}
}
