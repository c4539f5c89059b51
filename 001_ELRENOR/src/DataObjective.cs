/*
 * Runs an objective whose result is decided by a tracker asset. At each shift start it
 * initializes, after an optional delay, and hands itself to the tracker, which reports back
 * through End. Disabling shuts the tracker down and removes every event listener.
 */
using ELRENOR;
using System.Collections;
using UnityEngine;

public class DataObjective : BaseObjective
{
	[HeaderAttribute("Data Objective"), SpaceAttribute(6f)]
	[SerializeField]
	private int delayBeforeStart;
	[NotNull("Missing object reference for property.")]
	public DataObjectiveTracker tracker;
	
	public override int MaxCount
	{
		get
		{
			return this.tracker.MaxCount;
		}
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		GameEventSystem.Events.startOfShift.AddListener(this.StartOfShift, this);
	}
	protected override void OnDisable()
	{
		base.OnDisable();
		if (this.tracker != null)
		{
			this.tracker.ShutDown();
		}
		GameEventSystem.UnregisterFromAllEvents(this);
	}
	private void StartOfShift(LevelComposition levelCompo)
	{
		if (this.tracker && this.delayBeforeStart > 0)
		{
			base.StartCoroutine(this.DelayedInit());
		}
		else
		{
			this.Initialize();
		}
	}
	private IEnumerator DelayedInit()
	{
		// delayBeforeStart is in milliseconds, so 1500 waits 1.5 seconds before initializing.
		yield return new WaitForSeconds((float)this.delayBeforeStart / 1000f);
		this.Initialize();
		yield break;
	}
	protected override void Initialize()
	{
		base.Initialize();
		this.tracker.Init(this);
	}
}
