/*
 * Vault minigame settings; ShouldTriggerSuccessEvent makes a scoring finish raise miniGameSuccess.
 */
using ELRENOR;
using UnityEngine;


namespace office
{
    public class OfficeVaultMinigamePreset : MiniGamePreset
    {
        public bool ShouldTriggerSuccessEvent = false;
        public string[] gameName;
    }
}
