/*
 * Lets the player drag the strip only to the right and only along its own row. Each drag reports
 * the pulled fraction to the parent Belt through Tighten.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CloseTheBeltMinigame
{
    public class BeltStrip : DraggableMono
    {
        private Belt belt;
        private Vector3 originalPosition;

        [SerializeField] private float maxDistance = 3f;
        
        protected void Awake()
        {
            originalPosition = transform.position;
            belt             = GetComponentInParent<Belt>();
        }

        public override void OnDrag(PointerEventData data)
        {
            var pos           = DragOperation(data);
            var currentCenter = transform.position;
            // Compared with the current position rather than the start, so any leftward motion is
            // ignored and the strip never moves back.
            if (pos.x > currentCenter.x) //Drag toward the right only
            {
                pos.y = currentCenter.y;
                // The distance is measured from the position at Awake. With maxDistance 3, a pull
                // of 1.5 calls Tighten(0.5), and any pull past 3 is clamped to Tighten(1).
                var distance = pos.x - originalPosition.x;
                if (distance > maxDistance)
                {
                    distance = maxDistance;
                    pos.x = originalPosition.x + distance;
                }
                transform.position = pos;
                belt.Tighten(distance / maxDistance);
            }
        }
    }
}
