/*
 * Challenge that breaks stations again and again during a level. After a base period plus a random
 * delay, it marks stations out of order for the listed services, swaps service balloons to a
 * replacement sprite, starts an alarm and spawns an objective balloon, then waits for a
 * stationFixed event. A worker repairs the station through CreateStateParams, which closes the
 * balloon and queues work followed by a move, and through Work, whose timed progress ends in
 * FixStation raising stationFixed. The nested Disposable groups the listeners and waiters so they
 * are unregistered when Play's using block exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class ChallengeBrokenStation : ChallengeBase
{
	/// <summary>
	/// Registers the balloon and level-end listeners under the given context and builds two
	/// reusable waiters; Dispose unregisters every event tied to that context, which here is the
	/// challenge itself.
	/// </summary>
	private class Disposable : IDisposable
	{
		private object context;

		public readonly ELRENOR.WaitForEvent<ELRENOR.GameEvent> waitRepair;
		public readonly WaitForDurationInLevel waitDuration;

		public Disposable(object context, UnityAction<GameObject> balloonAction, UnityAction levelFinishAction)
		{
			this.context = context;

			var activeEvents = ELRENOR.GameEventSystem.Events;

			activeEvents.onServiceBalloonCreated.AddListener(balloonAction, context);
			activeEvents.levelFinished.AddListener(levelFinishAction, context);

			waitRepair = new ELRENOR.WaitForEvent<ELRENOR.GameEvent>(activeEvents.stationFixed, context);
			// Starts at zero; Play sets the real duration before each wait.
			waitDuration = new WaitForDurationInLevel(0);
		}

		public void Dispose()
		{
			ELRENOR.GameEventSystem.UnregisterFromAllEvents(context);
		}
	}

	public int breakPeriodicity = 10000;
	public int breakRandomDelay = 5000;

	public bool returnToPreviousPosition = true;

	/// <summary>
	/// Referenced by name from the AnchorRef attribute on returnPosition; true when the worker goes
	/// to that point rather than back to the hero's position.
	/// </summary>
	[UsedImplicitly]
	public bool ReturnToGivenPoint()
	{
		return !returnToPreviousPosition;
	}

	[Header("Break station challenge")]
	[Space(5)]
	[SerializeField]
	protected Animator alarmAnimator;

	public Sprite replacementSprite;

	[AnchorRef(iconName = "balloon", hideForward = true)]
	[SerializeField]
	private AnchorReference balloonPoint;

	[AnchorRef("ReturnToGivenPoint", maxCount = 1, iconName = "Target")]
	[SerializeField]
	private AnchorReference returnPosition;

	bool isBroken;
	ObjectiveBallon balloon;
	bool levelFinished;
	static readonly int alarmID = Animator.StringToHash("alarm");
	Disposable disposable;

	public List<Service> unavailableServices;

	protected override IEnumerator Play(LevelComposition level)
	{
		levelFinished = false;
		using (disposable = new Disposable(this, OnServiceBalloonCreated, OnLevelFinished))
		{
			while (!levelFinished)
			{
				// With the defaults, the wait is 10000 plus 0 to 4999, because Random.Range's int
				// upper bound is exclusive.
				int breakTime = breakPeriodicity + UnityEngine.Random.Range(0, breakRandomDelay);

				disposable.waitDuration.Set(breakTime);
				yield return disposable.waitDuration;

				// The level may have ended during the wait, since OnLevelFinished cancels that
				// wait.
				if (levelFinished)
				{
					break;
				}

				yield return BreakStation();
			}
		}
		
		SendFinishedEvent();
	}

	/// <summary>
	/// Cancels both waiters so whichever one Play is suspended on returns, letting the loop exit
	/// and send the finished event.
	/// </summary>
	void OnLevelFinished()
	{
		levelFinished = true;

		disposable.waitRepair.CancelWait();
		disposable.waitDuration.CancelWait();
	}

	void OnServiceBalloonCreated(GameObject go)
	{
		// Balloons created while nothing is broken keep their normal services.
		if (!isBroken)
		{
			return;
		}

		var balloon = go.GetComponentInChildren<ServiceBalloon>();
		if (!balloon)
		{
			return;
		}

		balloon.ReplaceWithFakeService(replacementSprite, unavailableServices);
	}

	void SetServicesState()
	{
		// Applied to every Station with the current isBroken flag, so the same call both breaks
		// and repairs.
		ForEach<Station>.Do(s => s.SetIsOutOfOrder(isBroken, unavailableServices));
	}

	void SetBalloonSprites()
	{
		var balloons = Singleton<BalloonManager>.Instance.transform.GetComponentsInChildren<ServiceBalloon>();
		var sprite = isBroken ? replacementSprite : null;

		for (var i = 0; i < balloons.Length; i++)
		{
			balloons[i].ReplaceWithFakeService(sprite, unavailableServices);
		}
	}

	IEnumerator BreakStation()
	{
		if (levelFinished)
		{
			yield break;
		}

		isBroken = true;

		SetServicesState();
		SetBalloonSprites();

		SwitchAlarm(true);

		GameEventSystem.Events.stationBreak.Invoke();

		balloon = Singleton<BalloonManager>.Instance.CreateObjectiveBalloon(balloonPoint.WorldPosition, this);

		// The waiter is reset before each break so that it waits for a new stationFixed event.
		disposable.waitRepair.ResetEvent();
		yield return disposable.waitRepair;
	}

	void FixStation()
	{
		isBroken = false;

		SetServicesState();
		SetBalloonSprites();

		SwitchAlarm(false);

		// This event also releases waitRepair, so Play's loop goes on to schedule the next break.
		GameEventSystem.Events.stationFixed.Invoke();
	}

	// Clickability
	public void Clicked()
	{
		// Clicks only raise objectiveClicked while an objective balloon exists.
		if (balloon)
		{
			GameEventSystem.Events.objectiveClicked.Invoke(this);
		}
	}

	void SwitchAlarm(bool on)
	{
		if (alarmAnimator)
		{
			alarmAnimator.SetBool(alarmID, on);
		}
	}

	public override BaseParam[] CreateStateParams()
	{
		Vector3 moveTroll;
		// Goes to the Hero's position when returnToPreviousPosition is set and a Hero exists;
		// otherwise it goes to returnPosition.
		if (returnToPreviousPosition)
		{
			Hero hero = FindObjectOfType<Hero>();
			if (hero)
			{
				moveTroll = hero.transform.position;
			}
			else
			{
				moveTroll = returnPosition.WorldPosition;
			}
		}
		else
		{
			moveTroll = returnPosition.WorldPosition;
		}

		// Closing the balloon here also makes Clicked ignore further clicks.
		if (balloon)
		{
			balloon.Close();
			balloon = null;
		}

		ICharacterDestination destinationBeforeBreak = new NavmeshPoint(moveTroll, NavmeshPoint.SpaceParam.ScreenSpace);

		return new BaseParam[]
		{
		 new WorkOnObjectiveStateParam(this)
			{
				timedAnimation = workAnimation,
			},
			new MoveToParam(destinationBeforeBreak)
		};
	}

	/// <summary>
	/// Progress is the share of workAnimation.duration elapsed in level time; for example, a
	/// duration of 2000 with 500 elapsed gives 0.25. Once level time reaches start plus duration,
	/// the station is fixed.
	/// </summary>
	public override IEnumerator Work(CharacterBehaviour worker)
	{
		int currentTime = LevelScheduler.levelTime;
		int startWorkTime = currentTime;
		int endWorkTime = startWorkTime + workAnimation.duration;

		while (currentTime < endWorkTime)
		{
			currentTime = LevelScheduler.levelTime;
			SetProgress((currentTime - startWorkTime) / (float)workAnimation.duration);
			yield return null;
		}

		FixStation();
	}
}
