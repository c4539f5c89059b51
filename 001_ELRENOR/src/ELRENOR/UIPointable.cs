using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// A pointable UI object.
    /// UIPointables need to be a child of a Canvas (Screen space - Camera).
    /// </summary>
    public class UIPointable : Pointable
    {
        /// <summary>
        /// Called before the start function and whenever the object is enabled.
        /// </summary>
        protected override void OnEnable()
        {
            //Do nothing, we don't want the default behaviour using transform.position
        }

        /// <summary>
        /// Should be called when instantiating a new UI Pointable, it will refresh the hit boxes and add the pointable to the PointerManager.
        /// </summary>
        /// <param name="UIPosition"></param>
        public void ActivateUIPointable(Vector2 UIPosition, bool activate = true)
        {
            // Passing false only disables the component; it stays registered.
            enabled = activate;

            if (activate)
            {
                RefreshHitbox(UIPosition);

                // Removing first keeps repeated activation from hitting the duplicate-registration
                // exception.
                PointerManager.RemovePointableObject(this);
                PointerManager.AddPointableObject(this);
            }
        }
    }
}
