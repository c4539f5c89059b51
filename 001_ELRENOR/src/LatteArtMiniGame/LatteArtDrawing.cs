/*
 * Acts as the data provider for a SimpleGame in which the player traces gestures to reveal a latte
 * art drawing. StartToPlay activates the object and hands it to game.Play. The provider callbacks
 * OnStartGame, OnNewGesture, GetPrefab and OnEndGame drive the visuals, and gesture progress
 * arrives through an onGestureProgress listener. Three parallel image arrays share one index per
 * gesture. Drawing and seal parts start hidden and erase parts start shown, and each finished
 * gesture flips its own set. Randomize reorders the arrays together, and ShowHint anchors the hint
 * on the first gesture position.
 */
using System.Collections;
using System.Collections.Generic;
using LatteArtMinigame;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LatteArtMiniGame
{
    public class LatteArtDrawing : ELRENORMono, ISimpleGameDataProvider
    {
        [SerializeField] protected SimpleGame game;
        /// <summary>
        /// Picked per gesture with Modulo(index). The first entry also anchors the hint arrow.
        /// </summary>
        [SerializeField] protected Transform[] gesturePositions;
        [SerializeField] protected Image[] drawingPart;
        [SerializeField] protected Image[] sealPart;
        [SerializeField] protected Image[] erasingPart;
        /// <summary>
        /// Added to the y of the first gesture's world position to place the hint.
        /// </summary>
        [SerializeField] private float hintArrowYOffcet = 30;
        public UnityEvent OnGameFinish;
        public UnityEvent OnGestureFinish;

        /// <summary>
        /// These three images belong to the gesture in progress. They are set in OnNewGesture and
        /// forced to their finished look when the next gesture starts or the game ends.
        /// </summary>
        protected Image currentImage;
        protected Image sealImage;
        protected Image eraseImage;

        [SerializeField] public GesturePrefab[] prefabsForGestureTypes;
        [HideInInspector]
        public MinigameHintInfo hintInfo;

        protected SimpleGameRunner runner;
        /// <summary>
        /// Throttles EmitParticle so miniGameProgress is raised at most once per 0.1 s.
        /// </summary>
        protected bool blockParticles;

        public virtual void OnStartGame()
        {
            // The listener is registered under this object. OnEndGame and OnGameOver call
            // GameEventSystem.UnregisterFromAllEvents(this) with the same object.
            using (var context = GameEventSystem.Context(this))
            {
                var holder = (EventHolder) context;
                holder.onGestureProgress.AddListener(OnGestureProgress);
            }

            // Starting look: every drawing and seal part is hidden and every erase part is
            // visible. Null entries are skipped by SetImageProgress.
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
            ShowHint();
        }

        /// <summary>
        /// Reorders positions, drawings, seal and erase images by the same index list so they stay
        /// paired. Each index must be valid for every array that has entries.
        /// </summary>
        public void Randomize(List<int> indexes)
        {
            var newGesturePositions = new List<Transform>();
            var newDrawingParts= new List<Image>();
            var newErasingParts= new List<Image>();
            var newSealParts = new List<Image>();
            // For example, indexes [2, 0, 1] make the new element 0 the old element 2 in every
            // array. A shorter list shrinks the arrays to its length.
            for (var i = 0; i < indexes.Count; i++)
            {
                var index = indexes[i];
                newGesturePositions.Add(gesturePositions[index]);
                newDrawingParts.Add(drawingPart[index]);
                newErasingParts.Add(erasingPart[index]);
                // Seal parts are optional. An empty or null array is left as it is instead of
                // being indexed.
                if (sealPart != null && sealPart.Length > 0)
                {
                    newSealParts.Add(sealPart[index]);
                }
            }

            gesturePositions = newGesturePositions.ToArray();
            drawingPart = newDrawingParts.ToArray();
            erasingPart = newErasingParts.ToArray();
            if (sealPart != null && sealPart.Length > 0)
            {
                sealPart = newSealParts.ToArray();
            }
        }

        protected virtual void ShowHint()
        {
            if (hintInfo != null && !string.IsNullOrEmpty(hintInfo.HintText))
            {
                // Requires at least one gesture position. After Randomize it uses the first
                // position of the new order.
                hintInfo.Position = gesturePositions[0].position + new Vector3(0, hintArrowYOffcet, 0);
                GameEventSystem.Events.requestMinigameHint.Invoke(hintInfo);
            }
        }
        protected virtual void SetImageProgress(Image image, bool enable)
        {
            if (image != null)
            {
                image.gameObject.SetActive(enable);
            }
        }

        protected virtual void OnGestureProgress(BaseGesture gesture)
        {
            // Uses a 0.95 threshold. At 0.90 the drawing and seal stay hidden and the erase image
            // stays shown. At 0.96 they swap, OnGestureFinish fires and a sound plays.
            SetImageProgress(currentImage, gesture.TotalProgress >= 0.95f);
            SetImageProgress(sealImage, gesture.TotalProgress >= 0.95f);
            SetImageProgress(eraseImage, gesture.TotalProgress < 0.95f);
            // Runs on every progress event, but only the first call in each 0.1 s window gets past
            // blockParticles.
            StartCoroutine(EmitParticle());
            if (gesture.TotalProgress >= 0.95f)
            {
                OnGestureFinish.Invoke();
                // A sound set on the gesture's own parameters wins over the shared correct-answer
                // sound. Both play through the mini game audio group.
                if (gesture.GestureParameters.sfx != null)
                {
                    SFXSingletonPlayer.StaticPlay(gesture.GestureParameters.sfx, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
                }
                else                 
                {
                    SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.miniGameCorrectSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
                }
            }
        }

        protected IEnumerator EmitParticle()
        {
            if (blockParticles)
            {
                yield break;
            }

            blockParticles = true;
            GameEventSystem.Events.miniGameProgress.Invoke(null);
            yield return new WaitForSeconds(0.1f);
            blockParticles = false;
        }

        public virtual void OnEndGame(int quickActionDeadLine)
        {
            // If a gesture was active, its images get the finished look even if its progress never
            // reached 0.95.
            if (currentImage)
            {
                SetImageProgress(currentImage, true);
                SetImageProgress(sealImage, true);
                SetImageProgress(eraseImage, false);
            }
            OnGameFinish.Invoke();
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        public virtual void OnNewGesture(int index, BaseGesture gesture)
        {
            // Clears the throttle so the new gesture's first progress event is not swallowed by an
            // earlier wait.
            blockParticles = false;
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
            // The world anchor is converted to a screen point through Camera.main. The rotation is
            // copied from the anchor's local rotation.
            gestureTransform.position =
                RectTransformUtility.WorldToScreenPoint(Camera.main, gesturePosition.position);
            gestureTransform.rotation = gesturePosition.localRotation;
        }

        public BaseGesture GetPrefab(GestureType paramGestureType)
        {
            // The first entry with a matching type wins. Without a match, the shared
            // GameParameters prefab for that type is used.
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
            // runner is only set after StartToPlay, so the game can end before play started
            // without a cancel.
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
