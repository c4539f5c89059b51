using UnityEngine;
using UnityEngine.Events;

namespace ELRENOR
{
    /// <summary>
    /// An object the PointerManager can point, press and click. Its hitboxes are rects in world
    /// units placed around the point given to RefreshHitbox; only an active and enabled Pointable
    /// is hit. Disabling it keeps it registered.
    /// </summary>
    public class Pointable : ELRENORMono
    {
        [Tooltip("Areas that answer the pointer, in world units, relative to the hitbox position.")]
        public Rect[] hitboxes = new Rect[0];

        [Tooltip("With overridePriority, the pointed object with the highest priority wins over the ones nearer to the camera.")]
        public bool overridePriority;
        public int priority;

        public UnityEvent OnPointerEnter = new UnityEvent();
        public UnityEvent OnPointerExit = new UnityEvent();
        public UnityEvent OnPointerPressed = new UnityEvent();
        public UnityEvent OnPointerReleased = new UnityEvent();
        public UnityEvent OnPointerClicked = new UnityEvent();

        Vector2 hitboxPosition;

        public bool isPressed { get; private set; }

        /// <summary>
        /// Places the hitboxes at the transform's position and registers this Pointable.
        /// </summary>
        protected virtual void OnEnable()
        {
            RefreshHitbox(transformCached.position);

            // Removing first lets an object enabled again register once only.
            PointerManager.RemovePointableObject(this);
            PointerManager.AddPointableObject(this);
        }

        protected virtual void OnDestroy()
        {
            PointerManager.RemovePointableObject(this);
        }

        /// <summary>
        /// Moves the hitboxes so that they are placed around position.
        /// </summary>
        public void RefreshHitbox(Vector2 position)
        {
            hitboxPosition = position;
        }

        /// <summary>
        /// True when the point, in world units, is in one of the hitboxes of this active and
        /// enabled Pointable.
        /// </summary>
        public bool HitboxesContainPoint(Vector2 point)
        {
            if (!isActiveAndEnabled)
            {
                return false;
            }

            Vector2 localPoint = point - hitboxPosition;
            for (int i = 0; i < hitboxes.Length; i++)
            {
                if (hitboxes[i].Contains(localPoint))
                {
                    return true;
                }
            }
            return false;
        }

        public void SetPointableIsPressed(bool pressed)
        {
            isPressed = pressed;
        }

        public void TriggerOnPointerEnter()
        {
            OnPointerEnter.Invoke();
        }

        public void TriggerOnPointerExit()
        {
            OnPointerExit.Invoke();
        }

        public void TriggerOnPressed()
        {
            isPressed = true;
            OnPointerPressed.Invoke();
        }

        /// <summary>
        /// The PointerManager clears isPressed after the release, so listeners still see it set.
        /// </summary>
        public void TriggerOnReleased()
        {
            OnPointerReleased.Invoke();
        }

        public void TriggerOnClicked()
        {
            OnPointerClicked.Invoke();
        }
    }
}
