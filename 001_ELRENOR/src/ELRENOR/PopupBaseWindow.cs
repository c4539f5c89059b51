/*
 * Adds popup behaviour on top of BaseWindow: registration on PopupManager's stack, sound effects
 * on open and close, and serialized options exposed through getters. Open pushes the window onto
 * the stack and OnClosed removes it. OnDestroy also removes it if the window is destroyed while
 * still registered. When usesLoadingScreen is set, finishing the open hides PopupManager's loading
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

namespace ELRENOR
{
    public class PopupBaseWindow : BaseWindow
    {
        [SerializeField]
        [BaseWindowOption]
        protected bool closeOnBackButton = true;

        [Header("Popup Base Window")]
        [SerializeField]
        [BaseWindowOption]
        protected bool isFullScreen = false;

        [SerializeField]
        [BaseWindowOption]
        protected bool alwaysLoaded = false;

        [SerializeField]
        [BaseWindowOption]
        protected bool usesLoadingScreen = false;

        [SerializeField]
        [BaseWindowOption]
        protected bool usesBlocker = false;

        /// <summary>
        /// The default alpha is 0, so this color is fully transparent unless it is changed.
        /// </summary>
        [SerializeField]
        [BaseWindowOption]
        protected Color blockerColor = new Color(0.25f, 0.25f, 0.25f, 0);

        [Header("SFX")]
        [SerializeField]
        protected AudioMixerGroup audioMixerGroup = null;

        [SerializeField]
        protected SFX onOpenedSFX = null;

        [SerializeField]
        protected SFX onClosedSFX = null;

        [SerializeField]
        protected SFX onClickedSFX = null;

        /// <summary>
        /// Each listed button closes the popup. The listeners are added in Awake, so subclasses
        /// that override Awake need to call the base version.
        /// </summary>
        [SerializeField]
        Button[] closeButtons;

        protected virtual void Awake()
        {
            if (closeButtons != null)
            {
                foreach (Button b in closeButtons)
                {
                    b.onClick.AddListener(Close);
                }
            }
        }

        public virtual bool UnBlocable
        {
            get { return false; }
        }

        public bool CloseOnBackButton()
        {
            return closeOnBackButton;
        }

        public bool UsesLoadingScreen()
        {
            return usesLoadingScreen;
        }

        public bool IsFullScreen()
        {
            return isFullScreen;
        }

        public bool UsesBlocker()
        {
            return usesBlocker;
        }

        public Color BlockerColor()
        {
            return blockerColor;
        }

        /// <summary>
        /// True from Open until OnClosed, and guards OnDestroy so a closed window is not removed a
        /// second time.
        /// </summary>
        bool isOnStack;

        void OnDestroy()
        {
            if (isOnStack)
            {
                PopupManager.RemoveFromStack(this);
            }
        }

        void OnApplicationQuit()
        {
            PopupManager.applicationQuiting = true;
        }

        public override void OnClosing()
        {
            base.OnClosing();
            PlayOnClosedSFX();
        }

        public override void OnClosed()
        {
            // isOnStack is cleared before base.OnClosed can destroy the object, so OnDestroy will
            // not remove the window again.
            PopupManager.RemoveFromStack(this);
            isOnStack = false;
            base.OnClosed();
        }

        protected virtual void PlayOnClosedSFX()
        {
            SFXSingletonPlayer.StaticPlay(onClosedSFX, audioMixerGroup);
        }

        public override void Open()
        {
            base.Open();
            // The push happens after base.Open, so when the open hooks run immediately, OnOpened
            // fires before the window is on the stack.
            PopupManager.AddOnStack(this);
            isOnStack = true;
        }

        public override void OnOpening()
        {
            base.OnOpening();
            PlayOnOpenedSFX();
        }

        public override void OnOpened()
        {
            base.OnOpened();

            if (usesLoadingScreen)
            {
                PopupManager.HideLoadingScreen();
            }
        }

        protected virtual void PlayOnOpenedSFX()
        {
            SFXSingletonPlayer.StaticPlay(onOpenedSFX, audioMixerGroup);
        }
    }
}
