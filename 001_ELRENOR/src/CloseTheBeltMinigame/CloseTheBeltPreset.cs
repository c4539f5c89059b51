/*
 * Picks one of the configured transform names at random, finds that transform anywhere under the
 * given root, and returns its world position.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

namespace CloseTheBeltMinigame
{
    internal class CloseTheBeltPreset : MiniGamePreset
    {
        [SerializeField] private string[] possibleStartPositions;

        public Vector3 GetStartPosition(Transform root)
        {
            var chosenPosition = root.FindRecursive(possibleStartPositions.GetElementAtRandomIndex());
            return chosenPosition.position;
        }
    }
}
