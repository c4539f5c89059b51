/*
 * Keeps a rolling count of matching services. Each customer whose order's service is in the list
 * adds one to the count, and a per-frame coroutine on the owner removes that one again after
 * duration milliseconds. The count therefore reflects the services completed within the last
 * window.
 */
using ELRENOR;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

internal class LotOfServices : CountingDataObjectiveTracker
{
	[SerializeField]
	private Service[] servicesToPerform;
	[SerializeField]
	private int duration = 15000;
	private Coroutine runCoroutine;
	
	private List<int> deathTimes;
	
	protected override void InitInternal()
	{
		base.InitInternal();
		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.customerFinishedWork.AddListener(new UnityAction<Customer>(this.OnCustomerServed));
		}
		this.runCoroutine = this.owner.StartCoroutine(this.Run());
	}
	private void OnCustomerServed(Customer customer)
	{
		if (this.servicesToPerform.Contains(customer.currentOrder.service))
		{
			this.deathTimes = (this.deathTimes ?? new List<int>());
			// With duration 15000, a service at level time 20000 expires once the time passes
			// 35000.
			this.deathTimes.Add(LevelScheduler.levelTime + this.duration);
			this.Count(1);
		}
	}
	private IEnumerator Run()
	{
		for (;;)
		{
			int currentTime = LevelScheduler.levelTime;
			if (this.deathTimes != null)
			{
				// Iterates backwards so RemoveAt does not shift entries that have not been visited
				// yet.
				for (int i = this.deathTimes.Count; --i >= 0; )
				{
					if (this.deathTimes[i] < currentTime)
					{
						this.deathTimes.RemoveAt(i);
						this.Count(-1);
					}
				}
			}
			yield return null;
		}
	}
	public override void ShutDown()
	{
		this.owner.DestroyCoroutine(ref this.runCoroutine);
		GameEventSystem.UnregisterFromAllEvents(this);
	}
}
