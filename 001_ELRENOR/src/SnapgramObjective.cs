/*
 * Runs a phone objective that launches a minigame. Working on it hides the station and shows a
 * thinking balloon, waits out the pick-up delay, then starts the configured game and remembers its
 * prefab name. A success event sets a flag. The finished event for that same game restores the
 * station and passes the flag to the finishing coroutine.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;

public class SnapgramObjective : PhoneObjective
{
	public StartGame resultGame;
	private StartGameWithClient aGame;

	private bool isSucceeded;

	private string minigamePlayed;

	public override int MaxCount => Steps;

	protected override void Initialize()
	{
		// Steps are read only once, on the first initialization.
		if(!Initialized)
		{
			Initialized = true;
			currentState = 0;
			Steps = Singleton<LevelScheduler>.Instance.CurrentLevel.IngamePlayableData.Count;
		}
		
		base.Initialize();
	}

	protected override void OnEnable()
	{
        ELRENOR.GameEventSystem.Events.miniGameFinished.AddListener(OnMinigameFinished, this);
		ELRENOR.GameEventSystem.Events.miniGameSuccess.AddListener(OnSuccess, this);

		base.OnEnable();
	}

	public override IEnumerator Work(CharacterBehaviour worker)
	{
		CloseBalloon();
		ShowObjects(false);
		CanHeroWorkOn = false;
		var thinkingBalloon = Singleton<BalloonManager>.Instance.CreateStationBalloon(DialogBalloonPoint.WorldPosition, phoneStationParameters);

		yield return Wait.Set(LevelScheduler.levelTime + pickUpPhoneDelay);
		thinkingBalloon.Close(false);

		aGame = new StartGameWithClient() { gameToStart = resultGame };
		aGame.Execute();

		minigamePlayed = resultGame.gamePrefab.name;
	}

	private void OnMinigameFinished(MiniGame miniGame)
	{
		if(minigamePlayed != miniGame.name)
			return;

		ShowObjects(true);
		SetPhone(false);
		// The flag is passed before it is reset, so the next game counts as a failure until its
		// own success event arrives.
		StartCoroutine(SnapgramFinishWork(isSucceeded));
		isSucceeded = false;
	}

	private void OnSuccess(int hearts)
	{
		isSucceeded = true;
	}
}
