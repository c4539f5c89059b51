/*
 * Runs the luggage weighing mini-game. InitMiniGameWindow hands the luggage this window and the
 * stamped ticket sprite, makes the tickets draggable and drops the luggage.
 * OnWeightLuggageReceveidStamp then ends play: it locks the tickets, shows the stamp, raises
 * customerLuggageWeighted and miniGameProgress, and completes the game. The window finishes only
 * after a victory pause.
 */
using System;
using System.Collections;
using ELRENOR;
using UnityEngine;

namespace LuggageWeight
{
    /// <summary>
    /// Luggage weighing: the luggage drops on the scale, the player drags a weight ticket onto it,
    /// and the game is won once the ticket is stamped.
    /// </summary>
    public class LuggageWeightMiniGame : MiniGameWindow
    {
        [SerializeField] private AnimatedWeightLuggage luggage;
        [SerializeField] private WeightTicketDragNDrop[] tickets;
        [Tooltip("The ticket as it looks once stamped on the luggage.")]
        [SerializeField] private Sprite stampedTicketSprite;
        /// <summary>
        /// The default of 1000 holds the victory view for 1 second before the window finishes.
        /// </summary>
        [SerializeField] private int showVictoryDuration = 1000;

        public override Type PresetType => typeof(MiniGamePreset);

        public override void InitMiniGameWindow(MiniGame owner, Customer customer)
        {
            BaseInit<MiniGamePreset, BaseMinigameState<LuggageWeightMiniGame>, LuggageWeightMiniGame>(owner, customer);

            luggage.miniGameWindow = this;
            luggage.InitLuggage();
            luggage.SetFinalTicket(stampedTicketSprite);
            foreach (WeightTicketDragNDrop ticket in tickets)
            {
                ticket.SetDragable(true);
            }
            luggage.DropLuggage();
        }

        public void OnWeightLuggageReceveidStamp()
        {
            // Locking every ticket keeps the player from dragging again once the stamp has landed.
            foreach (WeightTicketDragNDrop ticket in tickets)
            {
                ticket.SetDragable(false);
            }
            luggage.DisplayStamp(true);
            GameEventSystem.Events.customerLuggageWeighted.Invoke(_customer);
            GameEventSystem.Events.miniGameProgress.Invoke(owner);
            // The game counts as completed at once, but it only finishes once the victory pause is
            // over.
            OnGameCompleted();
            StartCoroutine(WinTheGame());
        }

        private IEnumerator WinTheGame()
        {
            // showVictoryDuration is in milliseconds.
            yield return new WaitForSeconds((float)showVictoryDuration / 1000);
            OnGameFinished();
        }
    }
}
