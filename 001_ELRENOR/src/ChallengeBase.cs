/*
 * Base for challenge objectives driven by global game events. The start-of-shift event checks the
 * level composition, runs Initialize and starts a coroutine that plays an optional 3-2-1 countdown
 * before handing over to the overridable Play routine. isRunning turns true only after the
 * countdown and false when the level finishes, and subclass loops in Play poll it. Listeners added
 * in OnEnable are removed together in OnDisable through this object as their context.
 */
using System;
using System.Collections;
using ELRENOR;
using UnityEngine;
using Object = UnityEngine.Object;

public class ChallengeBase : BaseObjective
{
	protected bool isRunning;
	public bool playCountDown = true;

	protected override void OnEnable()
	{
		base.OnEnable();

		GameEventSystem.Events.startOfShift.AddListener(OnStart, this);
		GameEventSystem.Events.levelFinished.AddListener(OnEnd, this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	protected void SendFinishedEvent()
	{
		GameEventSystem.Events.challengeFinished.Invoke();
	}

	/// <summary>
	/// Challenges report a maximum count of zero.
	/// </summary>
	public override int MaxCount
	{
		get { return 0; }
	}

	void OnEnd()
	{
		isRunning = false;
	}

	void OnStart(LevelComposition levelCompo)
	{
		// A composition not flagged as a challenge only shows an error popup; Initialize and the
		// countdown are skipped.
		if (!levelCompo.challengeLevel)
		{
			var dialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup, false);
			dialog.Init(i =>
			{
				dialog.Close();
			}, "Error".InColor(Color.red), "LevelComposition " + levelCompo.Name + " is not set as challenge", "Ok");
			return;
		}

		Initialize();
		StartCoroutine(CountDown(levelCompo));
	}

	IEnumerator CountDown(LevelComposition composition)
	{
		yield return PlayCountDown();

		// Set only after the countdown, so loops in Play that test isRunning do not start during
		// it.
		isRunning = true;
		yield return Play(composition);
	}

	IEnumerator PlayCountDown()
	{
		if (!playCountDown)
		{
			VFXManager.ShowStartOfService();
			yield break;
		}

		// One WaitForSeconds is reused for every step: a one-second pause, then 3, 2 and 1, each
		// followed by another second.
		WaitForSeconds waitFor1Second = new WaitForSeconds(1);

		yield return waitFor1Second;

		var events = GameEventSystem.Events;

		for (var i = 3; i > 0; i--)
		{
			events.showFeedbackMessage.Invoke(new FeedbackSimpleText
			{
				text = i.ToString(),
				delayBeforeDisappear = 900
			});
			yield return waitFor1Second;
		}
	}

	/// <summary>
	/// The default Play finishes at once; overrides must call SendFinishedEvent themselves when
	/// done.
	/// </summary>
	protected virtual IEnumerator Play(LevelComposition level)
	{
		SendFinishedEvent();
		yield break;
	}
}
