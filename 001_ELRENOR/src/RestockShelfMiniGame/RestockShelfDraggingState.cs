/*
 * Animator state for the dragging phase. On entry it routes the window's drag start, move and drop
 * callbacks to the dragged object's receiver. When an accepted drop completes the shelf, it
 * reports that to the window and sets the "success" trigger. On exit it clears the drag actions.
 */
using DragMiniGame;
using UnityEngine;

namespace RestockShelfMiniGame
{
    public class RestockShelfDraggingState : RestockShelfState
    {
        private Animator myAnimator;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            myAnimator = animator;
            _context.dragDrop = OnDrop;
            _context.dragStart = OnDragStart;
            _context.dragMove = OnDragMove;
        }

        private bool OnDragStart(DragDraggable draggable)
        {
            draggable.Receiver.OnDragStart(draggable);
            return true;
        }

        private bool OnDragMove(DragDraggable draggable)
        {
            draggable.Receiver.OnDragMove(draggable);
            return true;
        }
        
        /// <summary>
        /// Returns false when the receiver accepts the drop and true when it refuses it. The
        /// completion check runs only after an accepted drop.
        /// </summary>
        private bool OnDrop(DragDraggable draggable)
        {
            if (draggable.Receiver.OnDragDrop(draggable))
            {
                if (_context.CheckEnd())
                {
                    _context.OnAllObjectsOnPlace();
                    // OnAllObjectsOnPlace is called on the window before the animator receives
                    // "success".
                    myAnimator.SetTrigger("success");
                }
                return false;
            }
            return true;
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _context.SetNoDragAction();
        }
    }
}
