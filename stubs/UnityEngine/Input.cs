// Stand-in for UnityEngine.Input and the host's pointer and keyboard: there is no device. The host acts through
// Host.PointerDown / PointerMove / PointerUp / Click / Drag / Key / EnterText; the handlers of the GameObject it names
// are called at once (as the event system would), and Input reports the press, release or key during the next frame.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>What a text field does when the host types into it and submits.</summary>
    internal interface ITextEntry
    {
        void Enter(string text);
    }

    public static class Input
    {
        internal static readonly bool[] s_Held = new bool[3];
        internal static readonly int[] s_DownFrame = { -1, -1, -1 };
        internal static readonly int[] s_UpFrame = { -1, -1, -1 };
        internal static readonly Dictionary<KeyCode, int> s_KeyFrame = new Dictionary<KeyCode, int>();
        internal static Vector3 s_MousePosition;
        internal static Vector2 s_Delta;
        internal static GameObject s_PressedObject;

        static Input()
        {
            Host.ResetParts += Reset;
        }

        internal static void Reset()
        {
            for (int i = 0; i < 3; i++)
            {
                s_Held[i] = false;
                s_DownFrame[i] = s_UpFrame[i] = -1;
            }
            s_KeyFrame.Clear();
            s_MousePosition = Vector3.zero;
            s_Delta = Vector2.zero;
            s_PressedObject = null;
            Host.s_Pointer = null;
        }

        /// <summary>The frame the host's next action shows in.</summary>
        internal static int NextFrame { get { return Time.frameCount + 1; } }

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && s_Held[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && s_DownFrame[button] == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && s_UpFrame[button] == Time.frameCount; }

        public static bool GetKeyDown(KeyCode key)
        {
            int f;
            if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2)
                return GetMouseButtonDown(key - KeyCode.Mouse0);
            return s_KeyFrame.TryGetValue(key, out f) && f == Time.frameCount;
        }


        /// <summary>The mouse acts as the one finger.</summary>
        public static int touchCount { get { return s_Held[0] || GetMouseButtonUp(0) ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index != 0 || touchCount == 0)
                throw new ArgumentException("Index out of bounds.");
            TouchPhase phase = GetMouseButtonDown(0) ? TouchPhase.Began
                : GetMouseButtonUp(0) ? TouchPhase.Ended
                : s_Delta != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch
            {
                fingerId = 0, position = s_MousePosition, deltaPosition = s_Delta, phase = phase
            };
        }
    }

    public static partial class Host
    {
        internal static PointerEventData s_Pointer;

        /// <summary>Where the pointer is, in screen pixels.</summary>
        public static Vector2 PointerPosition
        {
            get { return Input.s_MousePosition; }
            set { Input.s_MousePosition = value; }
        }

        /// <summary>Where <paramref name="target"/> shows on the screen: its position on an overlay canvas, else as its
        /// canvas's camera or the main camera sees it.</summary>
        public static Vector2 ScreenPositionOf(GameObject target)
        {
            Vector3 p = target.transform.position;
            var canvas = target.GetComponentInParent<Canvas>();
            Camera cam = canvas != null ? canvas.rootCanvas.EventCamera : Camera.main;
            if (canvas != null && cam == null)
                return p;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(p) : (Vector2)p;
        }

        /// <summary>False when a disabled raycaster or a canvas group that lets rays through stands over the object,
        /// as a pointer then reaches nothing on it.</summary>
        public static bool CanBeReached(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
                return false;
            var raycaster = target.GetComponentInParent<EventSystems.BaseRaycaster>(true);
            if (raycaster != null && !raycaster.isActiveAndEnabled)
                return false;
            for (var t = target.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled)
                    continue;
                if (!group.blocksRaycasts)
                    return false;
                if (group.ignoreParentGroups)
                    break;
            }
            return true;
        }

        static PointerEventData NewPointer(Vector2 position)
        {
            return new PointerEventData(EventSystem.current) { position = position, button = PointerEventData.InputButton.Left, useDragThreshold = true };
        }

        static void Hover(GameObject over)
        {
            if (s_Pointer.pointerEnter == over)
                return;
            var old = s_Pointer.pointerEnter;
            s_Pointer.pointerEnter = over;
            if (old != null)
                ExecuteEvents.ExecuteHierarchy(old, s_Pointer, ExecuteEvents.pointerExitHandler);
            if (over != null)
                ExecuteEvents.ExecuteHierarchy(over, s_Pointer, ExecuteEvents.pointerEnterHandler);
        }

        /// <summary>Presses the pointer on <paramref name="target"/> (at its screen position unless given): its
        /// IPointerDownHandler runs now; Input shows the press next frame. False when the object cannot be reached.</summary>
        public static bool PointerDown(GameObject target, Vector2? position = null)
        {
            Vector2 pos = position ?? (target != null ? ScreenPositionOf(target) : (Vector2)Input.s_MousePosition);
            Input.s_MousePosition = pos;
            Input.s_Delta = Vector2.zero;
            Input.s_Held[0] = true;
            Input.s_DownFrame[0] = Input.NextFrame;
            if (s_Pointer == null)
                s_Pointer = NewPointer(pos);
            s_Pointer.position = pos;
            s_Pointer.delta = Vector2.zero;
            if (!CanBeReached(target))
            {
                Input.s_PressedObject = null;
                return false;
            }
            Input.s_PressedObject = target;
            var hit = new RaycastResult { gameObject = target, screenPosition = pos, worldPosition = target.transform.position };
            s_Pointer.pointerCurrentRaycast = hit;
            s_Pointer.pointerPressRaycast = hit;
            s_Pointer.pressPosition = pos;
            s_Pointer.eligibleForClick = true;
            s_Pointer.dragging = false;
            s_Pointer.clickCount = 1;
            s_Pointer.clickTime = Time.unscaledTime;
            Hover(target);
            var pressed = ExecuteEvents.ExecuteHierarchy(target, s_Pointer, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            s_Pointer.pointerPress = pressed;
            s_Pointer.rawPointerPress = target;
            s_Pointer.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (s_Pointer.pointerDrag != null)
                ExecuteEvents.Execute(s_Pointer.pointerDrag, s_Pointer, ExecuteEvents.initializePotentialDrag);
            return true;
        }

        /// <summary>Moves the pointer; while pressed on something it can drag, that object gets OnBeginDrag once and
        /// OnDrag. <paramref name="over"/> is the object now under the pointer, for enter and exit.</summary>
        public static void PointerMove(Vector2 position, GameObject over = null)
        {
            Input.s_Delta = position - (Vector2)Input.s_MousePosition;
            Input.s_MousePosition = position;
            if (s_Pointer == null)
                s_Pointer = NewPointer(position);
            s_Pointer.delta = Input.s_Delta;
            s_Pointer.position = position;
            if (over != null)
            {
                s_Pointer.pointerCurrentRaycast = new RaycastResult { gameObject = over, screenPosition = position, worldPosition = over.transform.position };
                Hover(over);
            }
            if (!Input.s_Held[0] || s_Pointer.pointerDrag == null)
                return;
            if (!s_Pointer.dragging)
            {
                ExecuteEvents.Execute(s_Pointer.pointerDrag, s_Pointer, ExecuteEvents.beginDragHandler);
                s_Pointer.dragging = true;
                if (s_Pointer.pointerPress != s_Pointer.pointerDrag)
                {
                    ExecuteEvents.Execute(s_Pointer.pointerPress, s_Pointer, ExecuteEvents.pointerUpHandler);
                    s_Pointer.eligibleForClick = false;
                    s_Pointer.pointerPress = null;
                    s_Pointer.rawPointerPress = null;
                }
            }
            ExecuteEvents.Execute(s_Pointer.pointerDrag, s_Pointer, ExecuteEvents.dragHandler);
        }

        /// <summary>Releases the pointer over <paramref name="over"/> (the pressed object when null): the pressed object
        /// gets OnPointerUp, then OnPointerClick when released on it, or the object under gets OnDrop after a drag and
        /// the dragged one OnEndDrag. Input shows the release next frame.</summary>
        public static void PointerUp(GameObject over = null, Vector2? position = null)
        {
            if (s_Pointer == null)
                s_Pointer = NewPointer(Input.s_MousePosition);
            over = over ?? s_Pointer.rawPointerPress ?? Input.s_PressedObject;
            Vector2 pos = position ?? (over != null && !s_Pointer.dragging ? ScreenPositionOf(over) : (Vector2)Input.s_MousePosition);
            Input.s_Delta = pos - (Vector2)Input.s_MousePosition;
            Input.s_MousePosition = pos;
            Input.s_Held[0] = false;
            Input.s_UpFrame[0] = Input.NextFrame;
            Input.s_PressedObject = null;
            s_Pointer.position = pos;
            if (!CanBeReached(over))
                over = null;
            if (over != null)
                s_Pointer.pointerCurrentRaycast = new RaycastResult { gameObject = over, screenPosition = pos, worldPosition = over.transform.position };
            ExecuteEvents.Execute(s_Pointer.pointerPress, s_Pointer, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (s_Pointer.pointerPress != null && s_Pointer.pointerPress == clickHandler && s_Pointer.eligibleForClick)
                ExecuteEvents.Execute(s_Pointer.pointerPress, s_Pointer, ExecuteEvents.pointerClickHandler);
            else if (s_Pointer.pointerDrag != null && s_Pointer.dragging && over != null)
                ExecuteEvents.ExecuteHierarchy(over, s_Pointer, ExecuteEvents.dropHandler);
            if (s_Pointer.pointerDrag != null && s_Pointer.dragging)
                ExecuteEvents.Execute(s_Pointer.pointerDrag, s_Pointer, ExecuteEvents.endDragHandler);
            s_Pointer.eligibleForClick = false;
            s_Pointer.pointerPress = null;
            s_Pointer.rawPointerPress = null;
            s_Pointer.pointerDrag = null;
            s_Pointer.dragging = false;
        }

        /// <summary>Presses and releases the pointer on <paramref name="target"/>; a Button on it fires onClick.</summary>
        public static bool Click(GameObject target)
        {
            if (!PointerDown(target))
            {
                PointerUp(null);
                return false;
            }
            PointerUp(target);
            return true;
        }

        /// <summary>Presses and releases the pointer at a screen position, on no object in particular.</summary>
        public static void ClickAt(Vector2 screenPosition)
        {
            PointerDown(null, screenPosition);
            PointerUp(null, screenPosition);
        }

        /// <summary>Presses on <paramref name="target"/> at <paramref name="from"/>, drags in <paramref name="steps"/>
        /// moves to <paramref name="to"/> and releases over <paramref name="dropOn"/> (which gets OnDrop).</summary>
        public static bool Drag(GameObject target, Vector2 from, Vector2 to, GameObject dropOn = null, int steps = 4)
        {
            if (!PointerDown(target, from))
            {
                PointerUp(null, to);
                return false;
            }
            for (int i = 1; i <= Math.Max(1, steps); i++)
                PointerMove(Vector2.Lerp(from, to, (float)i / Math.Max(1, steps)));
            PointerUp(dropOn, to);
            return true;
        }

        /// <summary>The key shows as pressed (GetKeyDown) during the next frame.</summary>
        public static void Key(KeyCode key)
        {
            Input.s_KeyFrame[key] = Input.NextFrame;
        }

        /// <summary>Types <paramref name="text"/> into the text field on <paramref name="target"/> and ends the edit, as a
        /// player does: its value-changed and end-edit events fire.</summary>
        public static bool EnterText(GameObject target, string text)
        {
            if (!CanBeReached(target))
                return false;
            foreach (var entry in target.GetComponents<ITextEntry>())
            {
                var b = entry as Behaviour;
                if (b == null || b.isActiveAndEnabled)
                {
                    entry.Enter(text);
                    return true;
                }
            }
            return false;
        }
    }
}
