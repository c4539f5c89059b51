/*
 * A draggable blender ingredient whose jump animator runs while it sits idle. Init and OnBack turn
 * the animator on, and OnBeginDrag turns it off, so the item stops jumping while it is dragged.
 */
using DragMiniGame;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CocktailBlendGame
{
    public class CocktailBlendDraggable : DragDraggable
    {
        [SerializeField] private Animator jumpAnimator;

        public override void Init(Transform canvasTransform, Transform baseTransform, Vector3 pos, Vector3 finalPos, Quaternion finalRot)
        {
            base.Init(canvasTransform, baseTransform, pos, finalPos, finalRot);
            this.jumpAnimator.enabled = true;
        }

        public override void OnBeginDrag(PointerEventData data)
        {
            base.OnBeginDrag(data);
            this.jumpAnimator.enabled = false;
        }

        protected override void OnBack()
        {
            base.OnBack();
            // Turned back on after base.OnBack, so the item jumps again once the base handling has
            // run.
            this.jumpAnimator.enabled = true;
        }
    }
}
