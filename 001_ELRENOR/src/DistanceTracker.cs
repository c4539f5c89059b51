/*
 * Adds up how far the hero travels while moving and ends the objective once that total passes the
 * configured distance: with success under MoveAtLeast, with failure under DontMoveMore. A
 * per-frame coroutine on the hero runs between the start-moving and stop-moving events. Each frame
 * it also reports progress as the clamped ratio of travelled to allowed distance.
 */
using ELRENOR;
using ELRENOR.Core;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

internal class DistanceTracker : DataObjectiveTracker
{
	[SerializeField]
	private DistanceTracker.ConditionType successCondition;
	[SerializeField]
	private float distance;
	private Coroutine movingCoroutine;
	private float totalDistance;
	private Hero hero;
	protected override void InitInternal()
	{
		this.totalDistance = 0f;
		if (this.distance <= 0f)
		{
			// Keeps the distance positive so the progress ratio never divides by zero.
			this.distance = 0.001f;
		}
		this.hero = Hero.Instance;
		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.heroStartsMoving.AddListener(new UnityAction<ICharacterDestination>(this.OnStartMoving));
			events.heroStoppedMoving.AddListener(new UnityAction<ICharacterDestination>(this.OnStopMoving));
		}
	}
	private void OnStartMoving(ICharacterDestination destination)
	{
		this.hero.StopAndStartCoroutine(ref this.movingCoroutine, this.Moving());
	}
	private IEnumerator Moving()
	{
		for (;;)
		{
			Vector3 position = this.hero.transform.position;
			yield return null;
			// The position is sampled before and after one frame; the length of the difference is
			// that frame's travel.
			position -= this.hero.transform.position;
			this.totalDistance += position.magnitude;
			if (this.totalDistance > this.distance)
			{
				this.End(this.successCondition == DistanceTracker.ConditionType.MoveAtLeast);
			}
			this.owner.SetProgress(Mathf.Clamp01(this.totalDistance / this.distance));
		}
	}
	private void OnStopMoving(ICharacterDestination destination)
	{
		this.hero.DestroyCoroutine(ref this.movingCoroutine);
	}
	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
		this.hero.DestroyCoroutine(ref this.movingCoroutine);
	}
	public enum ConditionType
	{
		DontMoveMore,
		MoveAtLeast
	}
}
