/*
 * Works like LatteArtDrawing as a SimpleGame data provider for gesture-revealed drawings, with an
 * animated pointer for feedback. Every progress event raises miniGameProgress and plays the
 * correct-answer sound without any throttle. Progress then plays the pointer's short animation
 * state, or its long state once progress reaches 0.95. There is no hint display, and Randomize
 * keeps the authored order.
 */
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LatteArtMiniGame
{
    class LatteArtDrawingPointer : ELRENORMono, ISimpleGameDataProvider
    {
        [SerializeField] private SimpleGame game;
        [SerializeField] private Transform[] gesturePositions;
        [SerializeField] private Image[] drawingPart;
        [SerializeField] private Image[] sealPart;
        [SerializeField] private Image[] erasingPart;
        /// <summary>
        /// Must carry an Animator, which OnGestureProgress fetches on each progress event.
        /// </summary>
        [SerializeField] private Transform pointer;
        public UnityEvent OnGameFinish;
        public UnityEvent OnGestureFinish;

        private Image currentImage;
        private Image sealImage;
        private Image eraseImage;

        [SerializeField] public GesturePrefab[] prefabsForGestureTypes;
        /// <summary>
        /// Animator state names passed to Animator.Play for partial progress and for finished
        /// gestures.
        /// </summary>
        [SerializeField] private string pointerShortAnimationStateName;
        [SerializeField] private string pointerLongAnimationStateName;

        private SimpleGameRunner runner;

        public void OnStartGame()
        {
            // The listener is registered under this object and removed by
            // GameEventSystem.UnregisterFromAllEvents(this) in OnEndGame and OnGameOver.
            using (var context = GameEventSystem.Context(this))
            {
                var holder = (EventHolder)context;
                holder.onGestureProgress.AddListener(OnGestureProgress);
            }

            foreach (var drawing in drawingPart)
            {
                SetImageProgress(drawing, false);
            }

            foreach (var seal in sealPart)
            {
                SetImageProgress(seal, false);
            }

            foreach (var erase in erasingPart)
            {
                SetImageProgress(erase, true);
            }
        }

        private void SetImageProgress(Image image, bool enable)
        {
            if (image != null)
            {
                image.gameObject.SetActive(enable);
            }
        }

        private void OnGestureProgress(BaseGesture gesture)
        {
            // At 0.95 or more the drawing and seal show and the erase image hides. Below that it
            // is the reverse.
            SetImageProgress(currentImage, gesture.TotalProgress >= 0.95f);
            SetImageProgress(sealImage, gesture.TotalProgress >= 0.95f);
            SetImageProgress(eraseImage, gesture.TotalProgress < 0.95f);
            // This raises miniGameProgress on every call, unlike the 0.1 s throttle in
            // LatteArtDrawing.
            GameEventSystem.Events.miniGameProgress.Invoke(null);
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.miniGameCorrectSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
            // At 0.95 or more, the long pointer state plays and OnGestureFinish fires. Any lower
            // progress replays the short state.
            if (gesture.TotalProgress >= 0.95f)
            {
                pointer.GetComponent<Animator>().Play(pointerLongAnimationStateName);
                OnGestureFinish.Invoke();
                
            }
            else
            {
                pointer.GetComponent<Animator>().Play(pointerShortAnimationStateName);
            }
        }

        public void OnEndGame(int quickActionDeadLine)
        {
            // If a gesture was active, its images get the finished look whatever its final
            // progress.
            if (currentImage)
            {
                SetImageProgress(currentImage, true);
                SetImageProgress(sealImage, true);
                SetImageProgress(eraseImage, false);
            }
            OnGameFinish.Invoke();
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        public void OnNewGesture(int index, BaseGesture gesture)
        {
            var gestureTransform = gesture.transform;
            var gesturePosition = gesturePositions.Modulo(index);
            // Finalises the previous gesture's images before the current* fields are replaced.
            if (currentImage)
            {
                SetImageProgress(currentImage, true);
                SetImageProgress(sealImage, true);
                SetImageProgress(eraseImage, false);
            }
            // A null or empty array yields a null image, which SetImageProgress ignores.
            currentImage = drawingPart == null || drawingPart.Length == 0 ? null : drawingPart.Modulo(index);
            sealImage = sealPart == null || sealPart.Length == 0 ? null : sealPart.Modulo(index);
            eraseImage = erasingPart == null || erasingPart.Length == 0 ? null : erasingPart.Modulo(index);
            // Places the gesture at the screen point of its anchor through Camera.main and copies
            // the anchor's local rotation.
            gestureTransform.position =
                RectTransformUtility.WorldToScreenPoint(Camera.main, gesturePosition.position);
            gestureTransform.rotation = gesturePosition.localRotation;
        }

        /// <summary>
        /// Does nothing, so gestures always map to positions and images in authored order.
        /// </summary>
        public void Randomize(List<int> indexes)
        {
        }

        public BaseGesture GetPrefab(GestureType paramGestureType)
        {
            // The first entry with a matching type wins. Otherwise the shared GameParameters
            // prefab is returned.
            foreach (var gesturePrefab in prefabsForGestureTypes)
            {
                if (gesturePrefab.type == paramGestureType)
                    return gesturePrefab.prefabForType;
            }
            return ScriptableObjectSingleton<GameParameters>.Instance.GetPrefabForGesture(paramGestureType);
        }

        public void OnGameOver()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            // runner only exists once StartToPlay has run.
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
    }
}
