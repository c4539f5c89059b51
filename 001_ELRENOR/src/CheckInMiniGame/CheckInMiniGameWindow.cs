/*
 * Hosts the check-in mini-game. On init it picks one of the preset's game names at random, finds
 * that child object and passes it the hint info. On finish it stops that game, converts the
 * remaining time into hearts and a score, and reports the result.
 */
using ELRENOR;
using ELRENOR.Core;
using System;
using System.Linq;
using CheckInMiniGame;
using UnityEngine;

namespace CheckInMinigame {
	public class CheckInMiniGameWindow : MiniGameWindow {

		CheckInMiniGamePreset selectedGame { get; set; }

		internal CheckInDrawing game {
			get; private set;
		}

		public override Type PresetType {
			get { return typeof(CheckInMiniGamePreset); }
		}

		public override void InitMiniGameWindow(MiniGame owner, Customer customer) {
			selectedGame = BaseInit<CheckInMiniGamePreset, CheckInState, CheckInMiniGameWindow>(owner, customer);
			game = transform.FindRecursive(selectedGame.gameName.GetElementAtRandomIndex()).GetComponent<CheckInDrawing>();            
			game.hintInfo = hintInfo;
        }

        public override void OnGameFinished() {

            game.OnGameOver();
            stopUpdate = true;

			// Hearts are the thresholds below the time left. With heartsTimes {10, 20, 30} and
			// timeLeft 25, two hearts count and the score is scoreForHearts[1]; the cheat flag
			// grants every heart.
			var heartTimes = MiniGameWindow.cheatMinigameSuccess ? heartsTimes.Length : heartsTimes.Count(aHeartTime => aHeartTime < timeLeft);

            // Default we assigned first score (which usually is 0)
            int score = 0;
			owner.SucceedEventScore = 0;

			if (heartTimes > 0) {
                if (selectedGame.scoreForHearts.Count <= 0)
                {
                    Debug.LogErrorFormat("Score for heart are not assigned in minigamePreset {0}", selectedGame);
                    return;
                }
                score = selectedGame.scoreForHearts[heartTimes - 1];
                // Only presets with ShouldTriggerSuccessEvent expose the heart count through
                // SucceedEventScore and the success event; VaultRestocker reads that value when
                // the mini-game finishes.
                if (selectedGame.ShouldTriggerSuccessEvent)
                {
                    owner.SucceedEventScore = heartTimes;
                    GameEventSystem.Events.miniGameSuccess.Invoke(heartTimes);
                }
            }
            else {
	            OnGameFailed(owner.FinalScore);
            }

            owner.FinalScore = score;
            Close();
            GameEventSystem.Events.miniGameFinished.Invoke(owner);
        }
    }
}
