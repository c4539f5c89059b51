/*
 * Inspector data for a check-in mini-game: candidate game names, scores per heart count, and a
 * switch for the success event.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CheckInMinigame {
    public class CheckInMiniGamePreset : MiniGamePreset {

        public string[] gameName;
        public List<int> scoreForHearts;
        public bool ShouldTriggerSuccessEvent;
    }
}
