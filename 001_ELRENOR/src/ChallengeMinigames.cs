/*
 * Challenge that runs mini-games one after another over a dedicated background, with a pause in
 * level time between games, until the challenge stops running.
 */
using ELRENOR;
using System;
using System.Collections;
using ELRENOR.Core;
using UnityEngine;

public class ChallengeMinigames : ChallengeBase
{
	[SerializeField]
	private MiniGame[] gamesToLaunch;

	[SerializeField]
	[NotNull]
	private SpriteRenderer challengeBackground;

	[SerializeField]
	private int delayBetweenGames = 2000;

	protected override void Initialize()
	{
		base.Initialize();
		challengeBackground.enabled = true;

		PointerManager.ClearPointableList();
	}

	protected override IEnumerator Play(LevelComposition level)
	{
		MiniGameEvent gameFinished = GameEventSystem.Events.miniGameFinished;

		WaitForDurationInLevel waitFor = new WaitForDurationInLevel(delayBetweenGames);

		// The loop checks isRunning only after a game and its pause, so the challenge ends after
		// the current game has finished.
		using (var waitForEndOfGame = new WaitForEvent<MiniGameEvent, MiniGame>(gameFinished, this))
		{
			int currentGameIndex = UnityEngine.Random.Range(0, gamesToLaunch.Length);

			while (isRunning)
			{
				// Adding a random step of 1 to Length-1 before wrapping means the same game never
				// runs twice in a row when there are two or more. With 3 games and index 4, a step
				// of 1 or 2 gives 5 or 6, which is game 2 or 0 rather than 1.
				currentGameIndex += UnityEngine.Random.Range(1, gamesToLaunch.Length);
				gamesToLaunch.Modulo(currentGameIndex).Run(null, true);
				waitForEndOfGame.ResetEvent();
				yield return waitForEndOfGame;

				waitFor.Set(delayBetweenGames);
				yield return waitFor;
			}
		}
		SendFinishedEvent();
	}
}
