/*
 * Sets up the belt minigame window. Init takes the preset from BaseInit, finds the Belt, places it
 * at a start spot chosen by the preset and hides it. Opening the window shows the belt, calls
 * MoveBuckle(false) and fires the opened animator trigger.
 */
using System;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

namespace CloseTheBeltMinigame
{
    public class CloseTheBeltMinigameWindow : MiniGameWindow
    {
        [SerializeField] private Belt belt;
        [SerializeField] private string openedTrigger = "opened";
        private CloseTheBeltPreset selectedPreset;

        public override Type PresetType => typeof(CloseTheBeltPreset);
        public Belt Belt => belt;

        public override void InitMiniGameWindow(MiniGame owner, Customer customer)
        {
            selectedPreset = BaseInit<CloseTheBeltPreset, CloseTheBeltState, CloseTheBeltMinigameWindow>(owner, customer);
            // Falls back to the first Belt among the children when none is assigned in the
            // inspector.
            if (!belt)
            {
                belt = GetComponentInChildren<Belt>();
            }
            belt.Init(selectedPreset.GetStartPosition(transform));
            // Kept hidden until OnOpened turns it back on.
            belt.gameObject.SetActive(false);
        }

        public override void OnOpened()
        {
            base.OnOpened();
            belt.gameObject.SetActive(true);
            belt.MoveBuckle(false);
            gameplayAnimator.SetTrigger(openedTrigger);
        }
    }
}
