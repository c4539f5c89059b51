/*
 * Runs a check-in mini-game in which the player clicks every node. Each click removes the node
 * from the pending list, plays a pen animation and a sound, and starts a half-second check that
 * finishes the game once no nodes remain. Finishing turns the remaining time into a heart count
 * and maps it to a bonus score from the preset. It then fires the success or failure handling and
 * the finished event. The order of calls is InitMiniGameWindow, then BaseInit and Init, then
 * NodeClick for each node, then CheckEnd, then OnGameFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using static ELRENOR.GameEventSystem;
using UnityEngine;

namespace CheckLobby
{
    public class CheckMinigamePreset : MiniGamePreset
    {
        /// <summary>
        /// When true, a scored finish also stores the heart count on the owner and invokes
        /// miniGameSuccess.
        /// </summary>
        public bool ShouldTriggerSuccessEvent;
    }

    public class CheckMinigameWindow : MiniGameWindow
    {
        private Type presetType;
        private CheckMinigamePreset selectedGame { get; set; }

        /// <summary>
        /// If two nodes are clicked within 0.5 s, both CheckEnd coroutines can see an empty list;
        /// this flag makes the second OnGameFinished return at once.
        /// </summary>
        private bool finished;

        [Header("Check In")]
        [SerializeField]
        private List<CheckInNode> checkinNodes;
        [SerializeField]
        private Animator penAnimator;
        [SerializeField]
        private RectTransform penRect;

        [SerializeField]
        private string pointerShortAnimationStateName;

        [SerializeField]
        private string pointerLongAnimationStateName;

        public override Type PresetType { get { return typeof(CheckMinigamePreset); } }

        public override void InitMiniGameWindow(MiniGame owner, Customer customer)
        {
            this.selectedGame = this.BaseInit<CheckMinigamePreset, CheckState, CheckMinigameWindow>(owner, customer);
            Init();
        }

        public void Init()
        {
            foreach (var node in checkinNodes)
            {
                node.Init(this);
            }

            this.ShowHint();
        }

        public override void ShowHint()
        {
            // The hint points at the first pending node, so the list must hold at least one node
            // at this point.
            hintInfo.Position = checkinNodes[0].CheckInBoxRect.position;
            base.ShowHint();
        }

        public override void NodeClick(CheckInNode node)
        {
            Events.closeMinigameHint.Invoke();

            this.checkinNodes.Remove(node);
            // A long sign picks the signature animation and sound; any other node gets the short
            // checkmark ones.
            var animationState = node.LongSign ? pointerLongAnimationStateName : pointerShortAnimationStateName;
            var sfx = node.LongSign ? GameParameters.Instance.MinigameSignatureSFX : GameParameters.Instance.MinigameCheckmarkSFX;
            SFXSingletonPlayer.StaticPlay(sfx, GameParameters.Instance.miniGameAMG);
            ShowPointer(node.CheckInBoxRect.position, animationState);
            // Every click starts its own coroutine; only the one that runs after the last removal
            // finds the list empty.
            StartCoroutine(CheckEnd());
        }

        private IEnumerator CheckEnd()
        {
            // The 0.5 s wait means the last pen animation and sound start before the window can
            // close.
            yield return new WaitForSeconds(0.5f);
            if (this.checkinNodes.Count < 1)
            {
                OnGameFinished();
            }
        }

        private void ShowPointer(Vector3 pos, string animationState)
        {
            this.penRect.position = pos;
            this.penAnimator.Play(animationState);
        }

        public override void OnGameFinished()
        {
            if (finished)
            {
                return;
            }

            finished = true;
            stopUpdate = true;

            // Counts the heart thresholds that are below the remaining time, or all of them under
            // the cheat flag; heartsTimes {10, 20, 30} with timeLeft 25 gives 2.
            int succeedResult = cheatMinigameSuccess ? heartsTimes.Length : heartsTimes.Count(aHeartTime => aHeartTime < timeLeft);

            int bonusScore = 0;
            if (succeedResult > 0)
            {
                if (selectedGame.scoreForHeart.Count <= 0)
                {
                    Debug.LogErrorFormat("Score for heart are not assigned in minigamePreset {0}", selectedGame);
                    // An empty scoreForHeart returns early: the window stays open and
                    // miniGameFinished is not fired.
                    return;
                }

                // Hearts map to a zero-based index, so 2 hearts read scoreForHeart[1]; the list
                // needs at least as many entries as hearts.
                bonusScore = selectedGame.scoreForHeart[succeedResult - 1];
                // Only a positive bonus counts as a check-in and extends the service chain combo.
                if (bonusScore > 0)
                {
                    ELRENOR.GameEventSystem.Events.customerCheckedIn.Invoke();
                    Hero.Instance.IncreaseServiceChainCombo();
                }
                if (selectedGame.ShouldTriggerSuccessEvent)
                {
                    owner.SucceedEventScore = succeedResult;
                    Events.miniGameSuccess.Invoke(succeedResult);
                }
            }
            else
            {
                // OnGameFailed gets the owner's current FinalScore before it is overwritten with 0
                // below.
                OnGameFailed(owner.FinalScore);
            }

            // The score is set before Close and miniGameFinished, so listeners see the new value.
            owner.FinalScore = bonusScore;
            this.Close();
            ELRENOR.GameEventSystem.Events.miniGameFinished.Invoke(owner);
        }
    }
}
