using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// Keeps one registry of Pointables. Each frame it picks at most one under the pointer, sends
    /// enter/exit, and routes mouse button 0 press, release and click.
    /// </summary>
    public abstract class PointerManager : Singleton<PointerManager>
    {
        /// <summary>
        /// Values are single bits, so several blockers can be active together. The int parameters
        /// below take these masks.
        /// </summary>
        [Flags]
        public enum eBlockedBy
        {
            None = 0,
            BaseGesture = 1 << 0,
            Blocker_UI = 1 << 1,
            Pause_Menu = 1 << 2
        }

        /// <summary>
        /// Blocker masks for SetBlockTo, named after the blocker that asks.
        /// </summary>
        public static class BlockType
        {
            public const int TEMPORARY_BLOCK = (int)eBlockedBy.Blocker_UI;
        }

        public static class BlockingType
        {
            public const int PAUSE = (int)eBlockedBy.Pause_Menu;
        }

        [SerializeField]
        Camera myCamera = null;

        /// <summary>
        /// Static so Pointables can register before an instance exists. Cleared when the manager is
        /// destroyed.
        /// </summary>
        protected static List<Pointable> pointableObjects = new List<Pointable>(1000);
        protected List<Pointable> pointedObjects = new List<Pointable>(10);
        protected List<Pointable> newlyPointedObjects = new List<Pointable>(10);
        protected List<Pointable> pressedObjects = new List<Pointable>(10);

        [SerializeField]
        bool enableMultiTouch;

        /// <summary>
        /// Any set bit makes Update return early: no enter, exit, press, release or click.
        /// </summary>
        int BlockedBy = 0;

        bool showBlocks = false;

        static GUIStyle style;
        /// <summary>
        /// Built lazily because GUI.skin is only usable inside OnGUI.
        /// </summary>
        static GUIStyle Style
        {
            get
            {
                return style ??
                       (style = new GUIStyle(GUI.skin.label)
                       {
                           normal = { background = ShadowBackground }
                       });
            }
        }

		static Texture2D shadowBackground;
		/// <summary>
		/// A 1×1 texture at 25% black. It is recreated if destroyed.
		/// </summary>
		static Texture2D ShadowBackground {
			get {
				if (shadowBackground) return shadowBackground;
				shadowBackground = new Texture2D(1,1);
				shadowBackground.SetPixels (new Color[]{new Color(0,0,0,0.25f)});
				shadowBackground.Apply ();
				return shadowBackground;
			}
		}
        void OnGUI()
        {
            if (showBlocks)
            {
                string blockers = GetBlockerList();
                if (!string.IsNullOrEmpty(blockers))
                {
                    GUILayout.Label(blockers, Style);
                }
            }


        }

        /// <summary>
        /// None is 0 and never matches IsBlockedBy. Each active name gets a leading space, and the
        /// result is empty when nothing blocks.
        /// </summary>
        protected virtual string GetBlockerList()
        {
            string blockers = string.Empty;
            foreach (eBlockedBy eBlockedBy in Enum.GetValues(typeof(eBlockedBy)))
            {
                if (IsBlockedBy((int)eBlockedBy))
                {
                    blockers += " " + eBlockedBy.ToString();
                }
            }
            return blockers;
        }


        [CheatFunction(CheatCategory.Global, true)]
        public static void PointableStatus()
        {
            string blockers = Instance.GetBlockerList();
            if (string.IsNullOrEmpty(blockers))
            {
                blockers = " Nothing";
            }
            CheatMessages.Display("Blocking :" + blockers, 0);
            CheatMessages.Display("Pointable count : " + ((pointableObjects == null) ? 0 : pointableObjects.Count), 0);
            // Each call toggles the on-screen blocker overlay.
            Instance.showBlocks = !Instance.showBlocks;
        }

        public static void ClearPointableList()
        {
            pointableObjects.Clear();
        }

        protected override void Awake()
        {

            base.Awake();

            // Set if the input touch support (if possible) multitouch
            Input.multiTouchEnabled = enableMultiTouch;
        }

        void OnDestroy()
        {
            // Clears the shared static registry, including Pointables that are still alive.
            pointableObjects.Clear();
        }


        protected void Update()
        {
            if (IsBlocked())
            {
                return;
            }
            Vector3 inputPosition = Input.mousePosition;

            myCamera.ScreenToWorldPoint(inputPosition);

            // When the pointer is off screen the frame is skipped, so pointed objects keep their
            // state and receive no Exit.
            if (inputPosition.x < 0 || inputPosition.y < 0 || inputPosition.x > Screen.width || inputPosition.y > Screen.height)
            {
                return;
            }

            // Hit tests use only world x and y; z is dropped by the Vector2 cast.
            Vector3 worldPointerPosition = myCamera.ScreenToWorldPoint(inputPosition);

            //See wich of the clickable objects are pointed and add it to the newlyClickedableObject
            GetNewlyPointedObjects((Vector2)worldPointerPosition);

            // Exit runs before Enter, so a change of target sends the old object's Exit first.
            RemoveUnpointedObjects();

            AddPointedObjects();


            // Down and up can arrive in the same frame. Press then runs before release and click.
            if (Input.GetMouseButtonDown(0))
            {
                TriggerOnPressed();
            }
            if (Input.GetMouseButtonUp(0))
            {
                TriggerOnReleased();
                // Must follow release: click reads pressedObjects and then clears it.
                TriggerOnClicked();
            }
        }

        /// <summary>
        /// From a list of all of the Pointable object, find the one that are under the <paramref name="pointerPosition"/> and add them to the <see cref="newlyPointedObjects"/> list.
        /// </summary>
        /// <param name="pointerPosition"></param>
        protected void GetNewlyPointedObjects(Vector2 pointerPosition)
        {
            newlyPointedObjects.Clear();

            Pointable overridePriorityPointedObject = null;
            int overridePriority = int.MinValue;
            Pointable forwardMostPointedObject = null;
            float closestToCameraDistance = float.MaxValue;

            // Scanning backward with strict comparisons means ties go to the most recently
            // registered object.
            for (int pointableObjIdx = pointableObjects.Count; --pointableObjIdx >= 0;)
            {
                // if this one is not pointed, do nothing
                if (!pointableObjects[pointableObjIdx].HitboxesContainPoint(pointerPosition))
                {
                    continue;
                }

                // An override object beats any z only with a strictly higher priority. Otherwise
                // it competes on lowest z like the rest.
                if (pointableObjects[pointableObjIdx].overridePriority &&
                    pointableObjects[pointableObjIdx].priority > overridePriority)
                {
                    overridePriorityPointedObject = pointableObjects[pointableObjIdx];
                    overridePriority = pointableObjects[pointableObjIdx].priority;
                }
                else if (pointableObjects[pointableObjIdx].transformCached.position.z < closestToCameraDistance)
                {
                    forwardMostPointedObject = pointableObjects[pointableObjIdx];
                    closestToCameraDistance = pointableObjects[pointableObjIdx].transformCached.position.z;
                }
            }

            // The list ends with at most one object.
            if (overridePriorityPointedObject)
            {
                newlyPointedObjects.Add(overridePriorityPointedObject);
            }
            else if (forwardMostPointedObject)
            {
                newlyPointedObjects.Add(forwardMostPointedObject);
            }
        }

        /// <summary>
        /// For all the objects that was pointed but are not anymore,
        /// Remove them from the <see cref="pointedObjects"/> list anf trigger their Exit.
        /// </summary>
        protected void RemoveUnpointedObjects()
        {
            //For all the objects that was under the pointer but are not anymore Trigger their Exit function
            //and remove them from the list
            for (int i = pointedObjects.Count; (--i) >= 0;)
            {
                // if this pointed object is still pointed then don't do anything
                if (newlyPointedObjects.Contains(pointedObjects[i]))
                {
                    continue;
                }

                // Trigger his OnPointerExit
                pointedObjects[i].TriggerOnPointerExit();

                pointedObjects.RemoveAt(i);
            }
        }

        /// <summary>
        /// For all the objects that are pointed and were not before
        /// Add them to the <see cref="pointedObjects"/> list and trigger their Enter function.
        /// </summary>
        protected void AddPointedObjects()
        {
            //For all the object that are under the pointer and wasn't before trigger their Enter function
            //And add them to the list.
            for (int i = newlyPointedObjects.Count; (--i) >= 0;)
            {
                // if that object was already pointed do nothing
                if (pointedObjects.Contains(newlyPointedObjects[i]))
                {
                    continue;
                }

                //Trigger this object Enter.
                newlyPointedObjects[i].TriggerOnPointerEnter();

                //Record it also as pointed so we can trigger its Exit.
                pointedObjects.Add(newlyPointedObjects[i]);
            }
        }

        /// <summary>
        /// Trigger the Press of all the Pointed object.
        /// </summary>
        protected void TriggerOnPressed()
        {
            pressedObjects.Clear();
            // Snapshot taken at press time; click later requires membership here.
            pressedObjects.AddRange(pointedObjects);
            for (int pointableObjIdx = pressedObjects.Count; --pointableObjIdx >= 0;)
            {
                pressedObjects[pointableObjIdx].TriggerOnPressed();
            }
        }

        /// <summary>
        /// Trigger the Release of all the <see cref="pointedObjects"/> and unpress the <see cref="pressedObjects"/>.
        /// </summary>
        protected void TriggerOnReleased()
        {
            // Release goes to whatever is pointed now, pressed or not. Objects pressed but no
            // longer pointed are only marked unpressed.
            for (int pointedObjIdx = pointedObjects.Count; --pointedObjIdx >= 0;)
            {
                pointedObjects[pointedObjIdx].TriggerOnReleased();
            }
            for (int pressedObjIdx = pressedObjects.Count; --pressedObjIdx >= 0;)
            {
                pressedObjects[pressedObjIdx].SetPointableIsPressed(false);
            }
        }

        /// <summary>
        /// Trigger the Click of all the <see cref="pointedObjects"/> that was pressed.
        /// </summary>
        protected void TriggerOnClicked()
        {
            for (int i = pointedObjects.Count; --i >= 0;)
            {
                // A click needs the object pointed at release and also pressed at press.
                if (pressedObjects.Contains(pointedObjects[i]))
                {
                    pointedObjects[i].TriggerOnClicked();
                }
            }
            pressedObjects.Clear();
        }

        public static void AddPointableObject(Pointable pointable)
        {
            if (pointableObjects.Contains(pointable))
            {
                // Registering twice throws.
                throw new Exception("Already in pointable list : " + pointable.transform.HierarchyPath(true));
            }

            pointableObjects.Add(pointable);

        }

        public static void RemovePointableObject(Pointable pointable)
        {
            // Dropping the object from the per-frame lists means it gets no later Exit.
            pointableObjects.Remove(pointable);

            if (!Instance)
            {
                return;
            }

            Instance.newlyPointedObjects.Remove(pointable);
            Instance.pointedObjects.Remove(pointable);
        }



        public void SetBlockTo(int blocker, bool value)
        {
            if (value)
            {
                BlockFor(blocker);
            }
            else
            {
                UnblockFor(blocker);
            }
        }

        /// <summary>
        /// Blocks accumulate: BlockFor(2) then BlockFor(4) gives 6. UnblockFor(2) leaves 4, so
        /// input stays blocked.
        /// </summary>
        public void BlockFor(int blocker)
        {
            BlockedBy |= blocker;
        }

        public void UnblockFor(int blocker)
        {
            BlockedBy &= ~blocker;
        }

        bool IsBlocked()
        {
            return (BlockedBy != 0);
        }

        public bool IsBlockedBy(int blocker)
        {
            return ((BlockedBy & blocker) != 0);
        }
    }



}
