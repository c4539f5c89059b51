/*
 * Base for the in-game phone app windows. It fades a CanvasGroup in and out and raises phone open
 * and close game events with sound effects. While enabled, it listens for game events that close
 * the phone when a level or phone minigame finishes, and it destroys the phone when the level is
 * cleared. AnimateOpen sets the animated flag and the duration that Close reads later. A popup
 * opened without AnimateOpen closes at once, while an animated one fades out first and only then
 * runs the base close. Subclasses override Init, AnimateNewItems and CloseCoroutine to build their
 * own content.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using ELRENOR;

namespace LanriTec
{
    public class PhonePopup : PopupBaseWindow
    {
        public enum PhoneApp
        {
            Twinkle,
            TwinkleChat,
            Storybook,
            Snapgram,
            Shop
        }

        [SerializeField]
        private GameObject screenTapDetector;
        [SerializeField]
        private RectTransform rect;
        [SerializeField]
        private GameObject blocker;
        [SerializeField]
        protected GameObject itemGlow;
        [SerializeField]
        protected Animator transitionAnimator;
        [SerializeField]
        private float animationTime = 0.2f;

        public GameObject ScreenTapDetector { get { return screenTapDetector; } }
        public Button ScreenTapDetectorButton { get { return screenTapDetector.GetComponent<Button>(); } }

        protected bool animated;
        protected bool overwievMode;
        protected bool initialized = false;
        protected Vector2 rectPivot = new Vector2(0.5f, 0.5f);

        private CanvasGroup canvasGroup;
        /// <summary>
        /// Looked up on first access and cached; if the object has no CanvasGroup, the lookup runs
        /// again on every access.
        /// </summary>
        public CanvasGroup CanvasGroup
        {
            get
            {
                if (canvasGroup == null)
                {
                    canvasGroup = GetComponent<CanvasGroup>();
                }
                return canvasGroup;
            }
        }

        /// <summary>
        /// Unlike CanvasGroup, this is not cached: each read calls GetComponent.
        /// </summary>
        public Canvas PhoneCanvas
        {
            get
            {
                return GetComponent<Canvas>();
            }
        }


        private void HandleAction()
        {
        }

        void OnEnable()
        {
            // Listeners are added inside a context for this popup, and OnDisable unregisters
            // everything for it, so the subscriptions last only while the popup is enabled.
            using (GameEventSystem.Context(this))
            {
                var ev = GameEventSystem.Events;

                ev.pauseClicked.AddListener(()=> { });
                ev.levelFinished.AddListener(Close);
                ev.phoneAppMinigameFinished.AddListener(Close);
                // Clearing the level destroys the whole popup object rather than closing it.
                ev.onClearLevel.AddListener(()=> { Destroy(gameObject);});
            }
        }

        private void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        public virtual void Init(bool overwievMode = false)
        {
            initialized = true;
        }

        /// <summary>
        /// A positive time drives this fade and also replaces animationTime, so the closing fade
        /// and close delay use it too; zero or negative keeps the stored value. Example:
        /// AnimateOpen(p, 0.5f) fades in over 0.5 s, and a later Close fades out over 0.5 s.
        /// </summary>
        public void AnimateOpen(Vector2 pivot, float time = -1)
        {
            rectPivot = pivot;
            // Alpha is forced to 0 first so the tween always starts from fully transparent, even
            // if the popup was already visible.
            CanvasGroup.alpha = 0;

            if (time <= 0)
            {
                time = animationTime;
            }
            else
            {
                animationTime = time;
            }

            LeanTween.alphaCanvas(CanvasGroup, 1f, time);

            animated = true;
        }

        protected void AnimateClose()
        {
            CanvasGroup.alpha = 1;
            LeanTween.alphaCanvas(CanvasGroup, 0f, animationTime);
            // Cleared at once, so a second Close during the fade takes the non-animated path in
            // CloseCoroutine and closes immediately.
            animated = false;
        }

        public override void Open()
        {
            GameEventSystem.Events.phoneOpened.Invoke();
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.ApplicationOpenedSFX, ScriptableObjectSingleton<GameParameters>.Instance.worldMapAMG);
            base.Open();
        }

        public override void Close()
        {
            GameEventSystem.Events.phoneClosed.Invoke();
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.ApplicationCloseedSFX, ScriptableObjectSingleton<GameParameters>.Instance.worldMapAMG);

            // Unity cannot start a coroutine on an inactive object, so an inactive popup only
            // raises the event and plays the sound, and base.Close is not reached.
            if (gameObject.activeSelf)
            {
                StartCoroutine(CloseCoroutine());
            }
        }

        /// <summary>
        /// Without an animation, the base close runs in the same frame; with one, the window stays
        /// up for animationTime while it fades, then closes.
        /// </summary>
        protected virtual IEnumerator CloseCoroutine()
        {
            if (!animated)
            {
                base.Close();
                yield break;
            }

            AnimateClose();

            yield return new WaitForSeconds(animationTime);

            base.Close();
        }

        public virtual void OnScreenTap()
        {
        }

        public virtual void AnimateNewItems(int itemsAmount)
        {
        }

        /// <summary>
        /// Only the direct children of itemGlow are switched off; deeper objects keep their state.
        /// </summary>
        public virtual void DeactivateNewItemsGlow()
        {
            for (int n = 0; n < itemGlow.transform.childCount; n++)
            {
                itemGlow.transform.GetChild(n).gameObject.SetActive(false);
            }
        }

        public void PulseAnimate()
        {
            _animator.SetTrigger("pulse");
        }

        /// <summary>
        /// Raises both minigame events before closing; the OnEnable listener on
        /// phoneAppMinigameFinished calls Close while enabled, so Close is called here only otherwise.
        /// </summary>
        protected void OnPhoneMinigameFinished()
        {
            bool closedByEvent = isActiveAndEnabled;
            GameEventSystem.Events.phoneAppMinigameFinished.Invoke();
            GameEventSystem.Events.phoneMiniGameSuccess.Invoke();
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.miniGameCompletedSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
            if (!closedByEvent)
            {
                Close();
            }
        }

        protected virtual void FadeTransition()
        {
            // Does nothing when no transition animator is assigned.
            if (transitionAnimator != null)
            {
                transitionAnimator.SetTrigger("CrossFade");
            }
        }
    }
}
