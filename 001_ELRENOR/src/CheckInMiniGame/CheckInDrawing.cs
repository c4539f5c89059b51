/*
 * Runs a multi-gesture drawing mini-game. StartToPlay activates the object and hands it to
 * SimpleGame.Play, which returns the runner; this class then supplies gesture prefabs and receives
 * the start, per-gesture and end callbacks. Five parallel arrays are indexed by gesture number: a
 * position for the gesture widget, plus drawing, seal, hint and erasing images. While a gesture is
 * below 95 percent its hint and erasing image show; at 95 percent or more its drawing and seal
 * show instead. Progress events arrive through GameEventSystem, subscribed in OnStartGame and
 * dropped by OnEndGame or OnGameOver.
 */
using DG.Tweening;
using ELRENOR;
using ELRENOR.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CheckInMiniGame {

    internal class CheckInDrawing : ELRENORMono, ISimpleGameDataProvider {

        //show Hint
        [SerializeField] private float hintArrowYOffcet = 30;

        [SerializeField]
        string tutorialText;

        [SerializeField]
        SimpleGame game;

        [SerializeField]
        Transform[] gesturePositions;

        [SerializeField]
        Image[] drawingPart;

        [SerializeField]
        Image[] sealPart;

        [SerializeField]
        Image[] hintPart;

        [SerializeField]
        Image[] erasingPart;

        [SerializeField]
        Transform pointer;

        [SerializeField]
        ELRENOR.SFX gestureSFX;

        /// <summary>
        /// Raised by OnEndGame; CheckInDrawState listens to it to fire its success trigger.
        /// </summary>
        public UnityEvent OnGameFinish;
        public UnityEvent OnGestureFinish;

        /// <summary>
        /// Images of the gesture being played, set by OnNewGesture. They are null before the first
        /// gesture or when their array is empty, and SetImageProgress skips them in that case.
        /// </summary>
        Image currentImage;
        Image sealImage;
        Image hintImage;
        Image eraseImage;

        [SerializeField]
        public GesturePrefab[] prefabsForGestureTypes;

        [SerializeField] string pointerShortAnimationStateName;
        [SerializeField] string pointerLongAnimationStateName;

        [HideInInspector]
        public MinigameHintInfo hintInfo;

        /// <summary>
        /// Returned by SimpleGame.Play and null until StartToPlay runs, so OnGameOver checks it
        /// before cancelling.
        /// </summary>
        SimpleGameRunner runner;

        public void OnStartGame()
        {
            using (GameEventSystem.Context(this))
            {
                var events = GameEventSystem.Events;
                events.onGestureProgress.AddListener(OnGestureProgress);
            }

            // Start state: seals and hints hidden and erasing overlays shown; then only the first
            // hint is turned back on.
            foreach (var item in sealPart)
            {
                SetImageProgress(item, false);
            }

            foreach (var item in hintPart)
            {
                SetImageProgress(item, false);
            }

            foreach (var item in erasingPart)
            {
                SetImageProgress(item, true);
            }

            hintImage = hintPart == null || hintPart.Length == 0 ? null : hintPart.Modulo(0);
            SetImageProgress(hintImage, true);

            ShowHint();
        }

        /// <summary>
        /// Reorders positions, drawings, seals, hints and erasing parts by the same indexes so they
        /// stay paired. Each index must be valid in every array that has entries.
        /// </summary>
        public void Randomize(List<int> indexes)
        {
            List<Transform> newGesturePosition = new List<Transform>();
            List<Image> newDrawingPart = new List<Image>();
            List<Image> newErasingPart = new List<Image>();
            List<Image> newSealPart = new List<Image>();
            List<Image> newHintPart = new List<Image>();

            // Example: indexes {2, 0, 1} makes old entry 2 the new entry 0 in every array, and a
            // shorter index list also shrinks the arrays to its length.
            for (int i = 0; i < indexes.Count; i++)
            {
                int index = indexes[i];
                newGesturePosition.Add(gesturePositions[index]);
                newDrawingPart.Add(drawingPart[index]);
                newErasingPart.Add(erasingPart[index]);
                if (sealPart != null && sealPart.Length > 0)
                {
                    newSealPart.Add(sealPart[index]);
                }
                if (hintPart != null && hintPart.Length > 0)
                {
                    newHintPart.Add(hintPart[index]);
                }
            }

            gesturePositions = newGesturePosition.ToArray();
            drawingPart = newDrawingPart.ToArray();
            erasingPart = newErasingPart.ToArray();
            if (sealPart != null && sealPart.Length > 0)
            {
                sealPart = newSealPart.ToArray();
            }
            if (hintPart != null && hintPart.Length > 0)
            {
                hintPart = newHintPart.ToArray();
            }
        }

        protected virtual void ShowHint()
        {
            if (hintInfo != null && !string.IsNullOrEmpty(hintInfo.HintText))
            {
                // Always anchors at gesture 0, so after Randomize the hint points at whichever
                // position was moved to the front.
                hintInfo.Position = gesturePositions[0].position + new Vector3(0, hintArrowYOffcet, 0);
                GameEventSystem.Events.requestMinigameHint.Invoke(hintInfo);
            }
        }

        void SetImageProgress(Image image, bool enable) {
            if (image != null) {
                image.gameObject.SetActive(enable);
            }
        }

        /// <summary>
        /// Called for each progress report of the active gesture. At progress 0.8 the hint and
        /// erasing image stay visible; at 0.97 they hide and the drawing and seal appear.
        /// </summary>
        void OnGestureProgress(BaseGesture gesture) {
            if (gestureSFX != null) {
                SFXSingletonPlayer.StaticPlay(gestureSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
            }
            SetImageProgress(currentImage, gesture.TotalProgress >= 0.95f);
            SetImageProgress(sealImage, gesture.TotalProgress >= 0.95f);
            SetImageProgress(hintImage, gesture.TotalProgress < 0.95f);
            SetImageProgress(eraseImage, gesture.TotalProgress < 0.95f);

            // This event and the correct-answer sound fire on every progress report, not only at
            // completion.
            GameEventSystem.Events.miniGameProgress.Invoke(null);
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.miniGameCorrectSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);

            if(gesture.TotalProgress >= 0.95f) {
                OnGestureFinish.Invoke();
            }
        }


		public void OnEndGame(int quickActionDeadLine) {
            // Finishes the last gesture the same way OnNewGesture finishes the previous one, but
            // plays the long pointer animation instead.
            if (currentImage) {
                SetImageProgress(currentImage, true);
                SetImageProgress(sealImage, true);
                SetImageProgress(hintImage, false);
                SetImageProgress(eraseImage, false);
                ShowPointer(currentImage.transform.position, pointerLongAnimationStateName);
            }
            OnGameFinish.Invoke();
            GameEventSystem.UnregisterFromAllEvents(this);
        }

		public void OnNewGesture(int index, BaseGesture gesture) {

            Transform gestureT = gesture.transform;
            Transform t = gesturePositions.Modulo(index);

            // Before switching, the outgoing gesture is set to its completed look and the pointer
            // plays the short animation over it. On the first gesture currentImage is null, so
            // this step is skipped.
            if (currentImage) {
                SetImageProgress(currentImage, true);
                SetImageProgress(sealImage, true);
                SetImageProgress(hintImage, false);
                SetImageProgress(eraseImage, false);
                ShowPointer(currentImage.transform.position, pointerShortAnimationStateName);
            }

            currentImage = drawingPart == null || drawingPart.Length == 0 ? null : drawingPart.Modulo(index);
            sealImage = sealPart == null || sealPart.Length == 0 ? null : sealPart.Modulo(index);
            hintImage = hintPart == null || hintPart.Length == 0 ? null : hintPart.Modulo(index);
            eraseImage = erasingPart == null || erasingPart.Length == 0 ? null : erasingPart.Modulo(index);

            // Gesture widgets live in screen space, so the marker's world position is converted
            // through Camera.main; the rotation copies the marker's local rotation.
            gestureT.position = RectTransformUtility.WorldToScreenPoint(Camera.main, t.position);
            gestureT.rotation = t.localRotation;
                
            SetImageProgress(hintImage, true);
        }

        /// <summary>
        /// Entries in prefabsForGestureTypes override the game-wide defaults, and the first entry
        /// matching the type wins.
        /// </summary>
        public BaseGesture GetPrefab(GestureType paramGestureType) {
            foreach (var item in prefabsForGestureTypes) {
                if (item.type == paramGestureType) {
                    return item.prefabForType;
                }
            }

            return ScriptableObjectSingleton<GameParameters>.Instance.GetPrefabForGesture(paramGestureType);

        }

        /// <summary>
        /// Called by CheckInMiniGameWindow when its game ends; stops listening and cancels the
        /// runner if one was started.
        /// </summary>
        public void OnGameOver()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            if (runner)
            {
                runner.Cancel();
            }
        }

        public void StartToPlay()
        {
            gameObject.SetActive(true);
            runner = game.Play(this);
        }

        private void ShowPointer(Vector3 pos, string animationState)
        {
            pointer.transform.position = pos;
            pointer.GetComponent<Animator>().Play(animationState);
        }
    }
}
