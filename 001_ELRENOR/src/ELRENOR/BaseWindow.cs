/*
 * Base for animated UI windows. Open and Close fire Animator triggers, and the animator state
 * behaviours then call OnOpening/OnOpened and OnClosing/OnClosed. When the Animator has no
 * matching trigger parameter, those hooks run immediately instead. The hooks turn raycasting off
 * during transitions and fire the one-shot callbacks stored by Open and Close. A reopen during a
 * close sets cancelClose, so OnClosed then leaves the window active and keeps it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace ELRENOR
{
    [Serializable]
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(Canvas))]
    [RequireComponent(typeof(GraphicRaycaster))]
    public abstract class BaseWindow : MonoBehaviour
    {
        [SerializeField]
        [BaseWindowOption]
        protected bool reuseWindow = false;
        [SerializeField]
        protected string overrideParentCanvas = null;
        /// <summary>
        /// Filled lazily by the animator property if it is not assigned.
        /// </summary>
        public Animator _animator;
        Canvas _canvas;
        GraphicRaycaster _graphicRaycaster;
        public bool IsEventTutorial = false;

        /// <summary>
        /// Only one callback of each kind is kept. Each Open or Close call replaces it, and null is
        /// allowed.
        /// </summary>
        Action onClosed, onOpened;

        /// <summary>
        /// Maps the three cached trigger hashes back to their names, and any other hash gives
        /// UNKNOWN.
        /// </summary>
        private string HashToString(int hash)
        {
            if (hash == animatorOpenTrigger)
                return "open";
            if (hash == animatorCloseTrigger)
                return "close";
            if (hash == animatorForceCloseTrigger)
                return "forceClose";

            return "UNKNOWN";
        }

        // In case a window has additional tracking data for sucessful and unsuccessful open attempts,
        // implement TrackOpening!
        protected virtual void TrackOpening()
        {
        }

        protected virtual void TrackClosing()
        {
        }

        /// <summary>
        /// When false, OnClosed destroys the GameObject unless the close was cancelled.
        /// </summary>
        public bool IsReusable()
        {
            return reuseWindow;
        }

        public void SetReusable(bool reusable)
        {
            reuseWindow = reusable;
        }

        public string OverrideParentCanvas()
        {
            return overrideParentCanvas;
        }

        public bool IsOpening { get; private set; }

        /// <summary>
        /// Lazy lookup. Unity's null check also fetches the component again if the cached one was
        /// destroyed.
        /// </summary>
        protected Animator animator
        {
            get
            {
                if (!_animator)
                {
                    _animator = GetComponent<Animator>();
                }
                return _animator;
            }
        }

        public Canvas canvas
        {
            get
            {
                if (_canvas == null)
                {
                    _canvas = GetComponent<Canvas>();
                }
                return _canvas;
            }
        }

        GraphicRaycaster graphicRaycaster
        {
            get
            {
                if (_graphicRaycaster == null)
                {
                    _graphicRaycaster = GetComponent<GraphicRaycaster>();
                }
                return _graphicRaycaster;
            }
        }

        public virtual void Open()
        {
            Open(null);
        }

        public void OpenThenEnableCanvasAtNextFrame()
        {
            // The canvas is hidden before Open so the window isn't drawn on the frame the
            // transition starts. The coroutine shows it again one frame later.
            canvas.enabled = false;
            Open();
            StartCoroutine(EnableCanvasAtNextFrame());
        }

        IEnumerator EnableCanvasAtNextFrame()
        {
            //skip 1 frame
            yield return null;

            canvas.enabled = true;
        }

        /// <summary>
        /// Computed once, these hashes have to match the trigger names in the window's Animator
        /// controller.
        /// </summary>
        private static int animatorOpenTrigger = Animator.StringToHash("open");
        private static int animatorCloseTrigger = Animator.StringToHash("close");
        private static int animatorForceCloseTrigger = Animator.StringToHash("forceClose");

        protected bool SetTrigger(int triggerId)
        {
            return SetOrResetTrigger(true, triggerId);
        }

        protected bool ResetTrigger(int triggerId)
        {
            return SetOrResetTrigger(false, triggerId);
        }

        /// <summary>
        /// Returns false if there is no Animator, no controller, no parameters, or no parameter
        /// with this hash, and callers treat false as "run the hooks directly". Any parameter with
        /// a matching hash counts, whatever its type.
        /// </summary>
        private bool SetOrResetTrigger(bool set, int triggerId)
        {
            if (!animator)
                return false;
            if (!animator.runtimeAnimatorController)
                return false;
            if (animator.parameterCount == 0)
                return false;

            var parameters = animator.parameters;
            if (parameters == null)
                return false;

            foreach (var p in parameters)
            {
                if (p.nameHash == triggerId)
                {
                    if (set)
                    {
                        animator.SetTrigger(triggerId);
                    }
                    else
                    {
                        animator.ResetTrigger(triggerId);
                    }
                    return true;
                }
            }
            return false;
        }

        bool cancelClose;
        bool isClosing;

        public void Open(Action onOpened)
        {
            IsOpening = true;

            this.onOpened = onOpened;
            gameObject.SetActive(true); //open animation only triggers if go is already open

            // Reopening after OnClosing but before OnClosed marks the close as cancelled.
            cancelClose = isClosing;
            if (cancelClose)
            {
                Debug.LogWarning("Closing " + gameObject.name + " has been cancelled!");
            }

            // Clears any pending close trigger so it cannot fire after the open trigger.
            ResetTrigger(animatorCloseTrigger);

            // Tutorial-event windows skip the animation and run both open hooks at once.
            if (IsEventTutorial)
            {
                OnOpening();
                OnOpened();
            }
            else
            {
                if (!SetTrigger(animatorOpenTrigger))
                {
                    OnOpening();
                    OnOpened();
                }
            }
        }

        public virtual void Close()
        {
            Close(null);
        }

        public void Close(Action onClosed)
        {
            this.onClosed = onClosed;

            ResetTrigger(animatorOpenTrigger);
            // Without a usable close trigger, OnClosing and OnClosed run inside this call,
            // including the possible Destroy.
            if (!SetTrigger(animatorCloseTrigger))
            {
                OnClosing();
                OnClosed();
            }
        }

        /// <summary>
        /// Skips every hook, so there is no OnClosing, no callback and no Destroy. Update steps the
        /// Animator once so the trigger is evaluated before the GameObject is deactivated.
        /// </summary>
        public void ForceClose()
        {
            animator.SetTrigger(animatorForceCloseTrigger);
            animator.Update(Time.deltaTime);
            gameObject.SetActive(false);
        }

        public virtual void OnOpening()
        {
            // Input stays off for the whole transition, and OnOpened turns it back on.
            graphicRaycaster.enabled = false;
            TrackOpening();
        }

        public virtual void OnOpened()
        {
            IsOpening = false;
            graphicRaycaster.enabled = true;
            if (onOpened != null)
                onOpened();
        }

        public virtual void OnClosing()
        {
            // Lets a later Open detect that a close is in progress.
            isClosing = true;
            graphicRaycaster.enabled = false;
            TrackClosing();
        }

        /// <summary>
        /// Order: deactivate unless cancelled, then the callback, then destroy unless reusable or cancelled; the
        /// flags reset last.
        /// </summary>
        public virtual void OnClosed()
        {
            if (!cancelClose)
            {
                gameObject.SetActive(false);
            }
            if (onClosed != null)
                onClosed();
            if (!reuseWindow && !cancelClose)
            {
                Destroy(gameObject);
            }

            isClosing = false;
            cancelClose = false;
        }

        /// <summary>
        /// important for retry button when going from win to loss screens while playing controllers
        /// </summary>
        public void SetCancelClose(bool val)
        {
            // Marks an in-progress close as cancelled, or clears that mark. OnClosed reads the
            // flag and then resets it.
            cancelClose = val;
        }

        public void SetAnimSpeed(float speed)
        {
            // Uses the raw field, so nothing happens until _animator is assigned, for example by
            // reading the animator property.
            if (_animator)
            {
                _animator.speed = speed; //animator speed
            }
        }
    }
}
