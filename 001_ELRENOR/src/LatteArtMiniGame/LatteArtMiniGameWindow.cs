/*
 * Ties the latte art mini game's Animator states to its window. InitMiniGameWindow picks a preset
 * and finds the LatteArtDrawing child named by a random entry of gameName. The draw state starts
 * that drawing and fires "success" when it finishes. The victory state calls OnGameCompleted on
 * enter and OnGameFinished on exit. OnGameFinished turns the time left into hearts and a score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LatteArtMiniGame;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LatteArtMinigame
{
    internal class LatteArtDrawState : LatteArtState
    {
        public string successTrigger = "success";

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // A new listener is added each time the state is entered.
            _context.game.OnGameFinish.AddListener(()=>OnGameFinish(animator));
            _context.game.StartToPlay();
        }

        private void OnGameFinish(Animator animator)
        {
            animator.SetTrigger(successTrigger);
        }
    }

    public class LatteArtMiniGamePreset : MiniGamePreset
    {
        public string[] gameName;
        public List<int> scoreForHearts;
    }

    public class LatteArtMiniGameWindow : MiniGameWindow
    {
        public override Type PresetType { get { return typeof(LatteArtMiniGamePreset); }}
        private LatteArtMiniGamePreset selectedGame { get; set; }
        internal LatteArtDrawing game { get; private set; }

        public override void InitMiniGameWindow(MiniGame owner, Customer customer)
        {
            selectedGame = this.BaseInit<LatteArtMiniGamePreset, LatteArtState, LatteArtMiniGameWindow>(owner, customer);
            // The drawing is located by a name drawn at random from the preset's gameName list and
            // searched recursively under this window.
            game = transform.FindRecursive(selectedGame.gameName.GetElementAtRandomIndex()).GetComponent<LatteArtDrawing>();
            game.hintInfo = hintInfo;
        }

        public override void OnGameFinished()
        {
            game.OnGameOver();
            stopUpdate = true;
            var completedElement =
                MiniGameWindow.cheatMinigameSuccess ? heartsTimes.Length : heartsTimes.Count(aHeartTime => aHeartTime < this.timeLeft);
            var finalScore = 0;
            if (completedElement > 0)
            {
                // With no scores configured, this logs and returns before Close and before
                // miniGameFinished is raised.
                if (selectedGame.scoreForHearts.Count <= 0)
                {
                    Debug.LogErrorFormat("Score for heart are not assigned in minigamePreset {0}", selectedGame);
                    return;
                }
                
                finalScore = selectedGame.scoreForHearts[completedElement - 1];
                owner.SucceedEventScore = completedElement;
                GameEventSystem.Events.miniGameSuccess.Invoke(completedElement);
            }
            else
            {
                // With zero hearts, OnGameFailed receives the previous FinalScore, and FinalScore
                // is then set to 0.
                this.OnGameFailed(owner.FinalScore);
            }

            owner.FinalScore = finalScore;
            Close();
            GameEventSystem.Events.miniGameFinished.Invoke(owner);
        }
    }   

    /// <summary>
    /// Binds the latte art states to LatteArtMiniGameWindow, which they reach through _context.
    /// </summary>
    internal class LatteArtState : BaseMinigameState<LatteArtMiniGameWindow>
    {
    }

    internal class LatteArtVictoryState : LatteArtState
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _context.OnGameFinished();
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _context.OnGameCompleted();
        }
    }
}
