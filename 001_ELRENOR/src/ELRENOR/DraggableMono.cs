using UnityEngine;
using UnityEngine.EventSystems;

namespace ELRENOR
{
    /// <summary>
    /// An object that follows the pointer while it is dragged, in the space of the main camera.
    /// </summary>
    public class DraggableMono : MonoBehaviour, IDragHandler
    {
        public virtual void OnDrag(PointerEventData data)
        {
            transform.position = DragOperation(data);
        }

        /// <summary>
        /// The pointer's world position at this object's depth.
        /// </summary>
        protected Vector3 DragOperation(PointerEventData data)
        {
            Vector3 position = Camera.main.ScreenToWorldPoint(data.position);
            position.z = transform.position.z;
            return position;
        }
    }
}
