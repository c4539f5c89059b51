/*
 * Preset for the cutting mini-game: a success-event flag, a number of cuts that defaults to one,
 * and waves, each with an object count and a delay.
 */
using ELRENOR;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CuttingMiniGame {
    public class CuttingMinigamePreset : MiniGamePreset
    {
        [Serializable]
        public class CuttingWaveInfo
        {
            public int objectsNum;
            public float delay;
        }

        public bool ShouldTriggerSuccessEvent;
		[SerializeField]
		public int cutsNumber = 1;
		[SerializeField]
		public List<CuttingWaveInfo> waves;
    }
}
