/*
 * Drags the buckle with the base drag behaviour. On every drag event it also calls
 * MoveBuckle(true) on the parent Belt.
 */
using ELRENOR;
using UnityEngine.EventSystems;

namespace CloseTheBeltMinigame
{
    public class Buckle : DraggableMono
    {
        private Belt belt;
        protected void Awake()
        {
            belt = GetComponentInParent<Belt>();
        }

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
            belt.MoveBuckle(true);
        }
    }
}
