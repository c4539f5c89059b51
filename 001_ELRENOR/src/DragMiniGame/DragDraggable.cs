using ELRENOR;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DragMiniGame
{
    /// <summary>
    /// An object of a drag mini-game. It waits at its spawn slot in the container, follows the pointer
    /// while the window's drag actions allow it, and goes back to its slot unless its receiver takes it.
    /// </summary>
    public class DragDraggable : DraggableMono, IBeginDragHandler, IEndDragHandler
    {
        private Transform canvasTransform;
        private Vector3 spawnPosition;
        private Vector3 finalPosition;
        private Quaternion finalRotation;
        private DragMinigameWindow window;
        private bool dragging;

        public DragReceiver Receiver { get; private set; }
        public bool IsPlaced { get; private set; }

        private DragMinigameWindow Window
        {
            get
            {
                if (window == null)
                {
                    window = GetComponentInParent<DragMinigameWindow>();
                }
                return window;
            }
        }

        /// <summary>
        /// pos is the spawn slot in baseTransform; finalPos and finalRot are the place in
        /// canvasTransform once dropped on the receiver.
        /// </summary>
        public virtual void Init(Transform canvasTransform, Transform baseTransform, Vector3 pos, Vector3 finalPos, Quaternion finalRot)
        {
            this.canvasTransform = canvasTransform;
            spawnPosition = pos;
            finalPosition = finalPos;
            finalRotation = finalRot;
            Receiver = GetComponentInChildren<DragReceiver>();
            IsPlaced = false;
            transform.SetParent(baseTransform, false);
            transform.localPosition = spawnPosition;
        }

        public virtual void OnBeginDrag(PointerEventData data)
        {
            if (IsPlaced || !Window.dragStart(this))
            {
                return;
            }
            dragging = true;
            transform.SetAsLastSibling();
        }

        public override void OnDrag(PointerEventData data)
        {
            if (!dragging)
            {
                return;
            }
            base.OnDrag(data);
            if (!Window.dragMove(this))
            {
                dragging = false;
                OnBack();
            }
        }

        public virtual void OnEndDrag(PointerEventData data)
        {
            bool back = !dragging || Window.dragDrop(this);
            dragging = false;
            if (back && !IsPlaced)
            {
                OnBack();
            }
        }

        /// <summary>
        /// Called by the receiver that takes this draggable.
        /// </summary>
        public void Place()
        {
            IsPlaced = true;
            transform.SetParent(canvasTransform, false);
            transform.localPosition = finalPosition;
            transform.localRotation = finalRotation;
        }

        protected virtual void OnBack()
        {
            transform.localPosition = spawnPosition;
        }
    }
}
