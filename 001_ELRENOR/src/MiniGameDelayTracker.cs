/*
 * Adds up how long the player spends in the tracked minigames and fails the objective once the
 * total passes maxDuration milliseconds. A start event stamps Time.time, and the matching finish
 * adds the elapsed seconds times 1000 to cumulativeTime. It then starts ShowResult on the owner,
 * which waits, shows the total as a fraction of maxDuration, and on overflow waits again and ends
 * with failure. For example, sessions of 4.2 s and 6.5 s give 4200 and then 10700, which fails
 * against 10000.
 */
using System.Collections;
using System.Linq;
using ELRENOR;
using UnityEngine;

internal class MiniGameDelayTracker : DataObjectiveTracker
{
	[SerializeField]
	private MiniGame[] specificGames;
	private float startTime;
	private int cumulativeTime;
	[SerializeField]
	private int maxDuration = 10000;
	[SerializeField]
	private int delayBeforeGauge = 1000;
	[SerializeField]
	private int delayBeforeResult = 1000;

	protected override void InitInternal()
	{
		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.miniGameStarted.AddListener(OnMinigameStart);
			events.miniGameFinished.AddListener(OnMinigameStop);
		}
		cumulativeTime = 0;
	}

	private bool IsRelevant(MiniGame minigame)
	{
		// An unset or empty list makes every minigame count.
		return specificGames == null
		       || !specificGames.Any()
		       || specificGames.Contains(minigame);
	}

	private void OnMinigameStart(MiniGame minigame)
	{
		if (IsRelevant(minigame))
		{
			startTime = Time.time;
		}
	}

	private void OnMinigameStop(MiniGame minigame)
	{
		if (IsRelevant(minigame))
		{
			float minigameDuration = Time.time - startTime;
			cumulativeTime += (int)(minigameDuration * 1000);
			owner.StartCoroutine(ShowResult(cumulativeTime > maxDuration));
		}
	}

	private IEnumerator ShowResult(bool fail)
	{
		yield return new WaitForDurationInLevel(delayBeforeGauge);
		owner.SetProgress((float)cumulativeTime / maxDuration);
		if (fail)
		{
			yield return new WaitForDurationInLevel(delayBeforeResult);
			End(false);
		}
	}

	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}
}
