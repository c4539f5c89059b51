/*
 * Times how long the hero stands still. A coroutine on the owner counts level time while he is
 * idle, restarts from zero whenever he stops moving, and is stopped when he starts moving.
 * Reaching timeOut ends the objective with success or failure, as atTimeOut chooses.
 */
using ELRENOR;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class DontMoveTracker : DataObjectiveTracker
{
	public enum AtTimeOut
	{
		Success,
		Failure
	}
	[SerializeField]
	private int timeOut = 5000;
	[SerializeField]
	private DontMoveTracker.AtTimeOut atTimeOut;
	private Coroutine idlingCoroutine;
	protected override void InitInternal()
	{
		EventHolder events = GameEventSystem.Events;
		using (GameEventSystem.Context(this))
		{
			events.heroStartsMoving.AddListener(new UnityAction<ICharacterDestination>(this.OnStartMoving));
			events.heroStoppedMoving.AddListener(new UnityAction<ICharacterDestination>(this.OnStopMoving));
		}
		// Idling starts at once, so standing still from the start of the objective already counts.
		this.StartIdling();
	}
	private void StartIdling()
	{
		this.StopIdling();
		this.idlingCoroutine = this.owner.StartCoroutine(this.Idling());
	}
	private void StopIdling()
	{
		if (this.idlingCoroutine == null)
		{
			return;
		}
		this.owner.StopCoroutine(this.idlingCoroutine);
	}
	private IEnumerator Idling()
	{
		// timeOut is in milliseconds, so the default 5000 gives 5 seconds. Under Failure the bar
		// drains from 1 toward 0; otherwise it fills from 0.
		float fTimeOut = (float)this.timeOut / 1000f;
		float time = 0f;
		while (time < fTimeOut)
		{
			this.owner.SetProgress((this.atTimeOut != DontMoveTracker.AtTimeOut.Failure) ? (time / fTimeOut) : (1f - time / fTimeOut));
			yield return new WaitForFixedUpdate();
			// Time advances by the level delta time after each fixed update.
			time += LevelScheduler.floatLevelDeltaTime;
		}
		this.End(this.atTimeOut == DontMoveTracker.AtTimeOut.Success);
		yield break;
	}
	private void OnStopMoving(ICharacterDestination destination)
	{
		this.StartIdling();
	}
	private void OnStartMoving(ICharacterDestination destination)
	{
		this.StopIdling();
	}
	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
		if (this.idlingCoroutine != null)
		{
			this.owner.StopCoroutine(this.idlingCoroutine);
		}
	}
}
