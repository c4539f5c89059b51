using System;
using UnityEngine;

namespace DragMiniGame
{
    /// <summary>
    /// Base of the mini-games where objects are dragged onto their receivers. The draggables ask the
    /// drag actions: dragStart and dragMove answer whether the drag goes on, dragDrop whether the
    /// object goes back to its slot. By default the window plays the round itself; a subclass may
    /// leave that to the states of its gameplay animator, which install their own actions.
    /// </summary>
    public abstract class DragMinigameWindow : MiniGameWindow
    {
        [Header("Drag")]
        [SerializeField] protected DragDraggableContainer objectContainer;
        [Tooltip("Shown once every object is on its place.")]
        [SerializeField] private GameObject[] endObjects = new GameObject[0];

        protected DragMinigamePreset selectedGame;
        /// <summary>
        /// Ends the round once every object is on its place; set by the default InitMiniGameWindow.
        /// </summary>
        protected Action onGameEnd;

        public Func<DragDraggable, bool> dragStart;
        public Func<DragDraggable, bool> dragMove;
        public Func<DragDraggable, bool> dragDrop;

        public override Type PresetType => typeof(DragMinigamePreset);

        public override void InitMiniGameWindow(MiniGame owner, Customer customer)
        {
            selectedGame = BaseInit<DragMinigamePreset, BaseMinigameState<DragMinigameWindow>, DragMinigameWindow>(owner, customer);
            objectContainer.Init(selectedGame);
            dragStart = OnDragStart;
            dragMove = OnDragMove;
            dragDrop = OnDragDrop;
            onGameEnd = EndGame;
        }

        /// <summary>
        /// No drag can start, one under way stops and its object goes back.
        /// </summary>
        public void SetNoDragAction()
        {
            dragStart = draggable => false;
            dragMove = draggable => false;
            dragDrop = draggable => true;
        }

        /// <summary>
        /// True once every object of the round is on its place.
        /// </summary>
        public virtual bool CheckEnd()
        {
            foreach (DragDraggable draggable in GetComponentsInChildren<DragDraggable>())
            {
                if (!draggable.IsPlaced)
                {
                    return false;
                }
            }
            return true;
        }

        public virtual void OnAllObjectsOnPlace()
        {
            StopUpdate();
            ShowEndObjects();
            if (onGameEnd != null)
            {
                onGameEnd();
            }
        }

        public virtual void OnObjectDrag()
        {
        }

        public virtual void OnObjectDrop()
        {
        }

        protected void ShowEndObjects()
        {
            for (int i = 0; i < endObjects.Length; i++)
            {
                endObjects[i].SetActive(true);
            }
        }

        private bool OnDragStart(DragDraggable draggable)
        {
            draggable.Receiver.OnDragStart(draggable);
            OnObjectDrag();
            return true;
        }

        private bool OnDragMove(DragDraggable draggable)
        {
            draggable.Receiver.OnDragMove(draggable);
            return true;
        }

        private bool OnDragDrop(DragDraggable draggable)
        {
            if (!draggable.Receiver.OnDragDrop(draggable))
            {
                return true;
            }
            OnObjectDrop();
            if (CheckEnd())
            {
                SetNoDragAction();
                OnAllObjectsOnPlace();
            }
            return false;
        }

        private void EndGame()
        {
            OnGameCompleted();
            OnGameFinished();
        }
    }
}
