/*
 * Tuning for a trolley round: how many decoys, how many decoy types, and the time penalty for each
 * wrong click.
 */
using UnityEngine;

namespace TrolleyHiddenObject
{
    [System.Serializable]
    class TrolleyHiddenObjectPreset : MiniGamePreset
    {
        public int totalCount = 20;
        public int typeCount = 3;
        [Range(0, 1)]
        public float timeLostPerMistake = .05f;
    }
}
