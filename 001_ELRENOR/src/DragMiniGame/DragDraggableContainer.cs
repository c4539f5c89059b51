using UnityEngine;

namespace DragMiniGame
{
    /// <summary>
    /// Holds the draggables of a round until they are placed. Init fills it from the preset: each
    /// draggable at a spawn slot, its receiver at a final slot under destinationTransform.
    /// </summary>
    public abstract class DragDraggableContainer : MonoBehaviour
    {
        [SerializeField] protected Transform destinationTransform;
        [SerializeField] protected Transform spawnPositionsParent;
        [SerializeField] protected Transform finalPositionsParent;

        protected Vector3[] spawnPositions;
        protected Vector3[] finalPositions;
        protected Quaternion[] finalRotations;

        public abstract void Init(DragMinigamePreset preset);
    }
}
