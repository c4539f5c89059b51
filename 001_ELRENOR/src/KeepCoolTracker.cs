/*
 * Models a stamina bar shown as the objective's progress. It starts full, drains while the hero
 * moves and refills while he stands still, and the move events switch between the two coroutines
 * so only one runs on the owner at a time. Reaching zero fails the objective; reaching the end of
 * the level with stamina left succeeds.
 */
using ELRENOR;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class KeepCoolTracker : DataObjectiveTracker
{
	private Coroutine currentCoroutine;
	private float stamina;
	private float fillSpeed;
	private float emptySpeed;
	[SerializeField]
	private int fillTime = 4000;
	[SerializeField]
	private int emptyTime = 1000;
	
	private WaitForEndOfFrame endOfFrame;
	protected override void InitInternal()
	{
		this.endOfFrame = new WaitForEndOfFrame();
		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.heroStartsMoving.AddListener(new UnityAction<ICharacterDestination>(this.OnStartMoving));
			events.heroStoppedMoving.AddListener(new UnityAction<ICharacterDestination>(this.OnStopMoving));
			events.levelFinished.AddListener(new UnityAction(this.OnLevelFinished));
		}
		this.stamina = 1f;
		this.owner.SetProgress(this.stamina);
		// The speeds are fractions of the bar per second, derived from millisecond durations.
		// fillTime 4000 gives 0.25 per second, so an empty bar refills in 4 seconds; emptyTime
		// 1000 drains a full bar in 1 second.
		this.fillSpeed = 1000f / (float)this.fillTime;
		this.emptySpeed = 1000f / (float)this.emptyTime;
		this.StartIdling();
	}
	private void OnLevelFinished()
	{
		this.End(true);
	}
	private void StartIdling()
	{
		if (this.currentCoroutine != null)
		{
			this.owner.StopCoroutine(this.currentCoroutine);
		}
		this.currentCoroutine = this.owner.StartCoroutine(this.Idling());
	}
	private IEnumerator Idling()
	{
		float lastTime = LevelScheduler.floatLevelTime;
		// The loop exits once the bar is full, so idling stops rather than running at full
		// stamina.
		while (this.stamina < 1f)
		{
			yield return this.endOfFrame;
			float levelTime = LevelScheduler.floatLevelTime;
			// Dividing by 1000 turns the level-time difference into the seconds that the speeds
			// use.
			float deltaTime = (levelTime - lastTime) / 1000f;
			lastTime = levelTime;
			this.stamina += this.fillSpeed * deltaTime;
			if (this.stamina > 1f)
			{
				this.stamina = 1f;
			}
			this.owner.SetProgress(this.stamina);
		}
		yield break;
	}
	private IEnumerator Moving()
	{
		float lastTime = LevelScheduler.floatLevelTime;
		while (this.stamina > 0f)
		{
			yield return this.endOfFrame;
			float levelTime = LevelScheduler.floatLevelTime;
			float deltaTime = (levelTime - lastTime) / 1000f;
			lastTime = levelTime;
			this.stamina -= this.emptySpeed * deltaTime;
			if (this.stamina < 0f)
			{
				this.stamina = 0f;
			}
			this.owner.SetProgress(this.stamina);
		}
		// Only draining to zero fails the objective; stopping before then switches back to
		// refilling.
		this.End(false);
		yield break;
	}
	private void StartMoving()
	{
		if (this.currentCoroutine != null)
		{
			this.owner.StopCoroutine(this.currentCoroutine);
		}
		this.currentCoroutine = this.owner.StartCoroutine(this.Moving());
	}
	private void OnStopMoving(ICharacterDestination arg0)
	{
		this.StartIdling();
	}
	private void OnStartMoving(ICharacterDestination arg0)
	{
		this.StartMoving();
	}
	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}
}
