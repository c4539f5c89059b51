/*
 * Turns the latte-art drawing game into a bottle-opening game. Each new gesture advances an index
 * into bottleStateSprites and shows that sprite. When progress reaches 95 percent or more, the
 * gesture is reported finished and the correct-answer sound plays.
 */
using ELRENOR;
using ELRENOR.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BottleOpenMiniGame {

    internal class BottleOpenDrawing : LatteArtMiniGame.LatteArtDrawing {

        [SerializeField] private List<Sprite> bottleStateSprites;
        [SerializeField] Image bottleImage;

        /// <summary>
        /// Starts below the first sprite, so nothing changes at game start; the first OnNewGesture
        /// raises it to 0.
        /// </summary>
        int state = -1;

        public override void OnStartGame() {
            base.OnStartGame();
            state = -1;
            SetBottleStateImage();
        }

        private void SetBottleStateImage() {
            // With three sprites, a fourth gesture (state 3) fails this check, so the third sprite
            // stays on screen.
            if(state >= 0 && state < bottleStateSprites.Count) {
                bottleImage.sprite = bottleStateSprites[state];
            }
        }

        protected override void OnGestureProgress(BaseGesture gesture)
        {
            StartCoroutine(EmitParticle());
            
            if(gesture.TotalProgress >= 0.95f)
            {
                OnGestureFinish.Invoke();
                SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.miniGameCorrectSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
            }
        }

        /// <summary>
        /// Base end handling is not called here; this only fires the finish event and removes this
        /// object's GameEventSystem listeners.
        /// </summary>
        public override void OnEndGame(int quickActionDeadLine) {
            OnGameFinish.Invoke();
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        public override void OnNewGesture(int index, BaseGesture gesture) {
            blockParticles = false;

            Transform gestureT = gesture.transform;
            Transform t = CollectionsExtensions.Modulo(gesturePositions, index);
            gestureT.position = RectTransformUtility.WorldToScreenPoint(Camera.main, t.position);
            gestureT.rotation = t.localRotation;
            
            state++;
            SetBottleStateImage();
        }
    }
}
