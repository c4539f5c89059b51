using UnityEngine;

namespace DragMiniGame
{
    /// <summary>
    /// The place where one draggable must be dropped. The highlight shows while that draggable is
    /// held within reach.
    /// </summary>
    public class DragReceiver : MonoBehaviour
    {
        [SerializeField] private GameObject highlight;

        private float dropDistance;

        public void Init(DragMinigamePreset preset)
        {
            dropDistance = preset.dropDistance;
            ShowHighlight(false);
        }

        public void OnDragStart(DragDraggable draggable)
        {
            ShowHighlight(IsInReach(draggable));
        }

        public void OnDragMove(DragDraggable draggable)
        {
            ShowHighlight(IsInReach(draggable));
        }

        /// <summary>
        /// Takes the draggable when it is this receiver's own and within reach: it is placed before
        /// this returns true.
        /// </summary>
        public bool OnDragDrop(DragDraggable draggable)
        {
            ShowHighlight(false);
            if (draggable.Receiver != this || !IsInReach(draggable))
            {
                return false;
            }
            draggable.Place();
            return true;
        }

        private bool IsInReach(DragDraggable draggable)
        {
            Vector3 offset = draggable.transform.position - transform.position;
            offset.z = 0f;
            return offset.magnitude <= dropDistance;
        }

        private void ShowHighlight(bool show)
        {
            if (highlight != null)
            {
                highlight.SetActive(show);
            }
        }
    }
}
