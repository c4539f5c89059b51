/*
 * Runs a photo minigame in which the player snaps the current pet by opening a camera iris with
 * repeated button clicks. InitMiniGameWindow reads the preset and shows the cat or the frog. Each
 * click tweens the shared irisValue upward and pauses its drain. Update drains it, redraws the
 * iris and starts the photo sequence once it reaches 1. The sequence plays blink, upload and
 * completion feedback, then OnGameFinished turns the remaining time into hearts and a score for
 * the owner.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using System;

public class PhotoMinigamePetsWindow : MiniGameWindow
{
        public override Type PresetType { get { return typeof(PhotoMinigamePetsPreset); } }
        [Header("Photo")]
        [SerializeField] private Animator photoUIAnimator;
        [SerializeField] private GameObject photoBlinkGo;
        [SerializeField] private GameObject photoFlashes;
        [SerializeField] private Button shootButton;
        [SerializeField] private GameObject buttonShootPhotoHint;
        [SerializeField] private GameObject uploadingGo;
        [SerializeField] private GameObject completedGo;
        [SerializeField] private GameObject uploadingIndicator;
        [SerializeField] private float irisDepletionSpeed=0.5f;
        [SerializeField] private Transform iris;
        [SerializeField] private CanvasGroup irisCanvasGroup;
        [SerializeField] private Vector2 irisScaleMin;
        [SerializeField] private Vector2 irisScaleMax;
        [SerializeField] private float irisAlphaMin;
        [SerializeField] private float irisAlphaMax;
        [SerializeField] private float buttonClickIrisOpenValue;
        [SerializeField] private RectTransform shootButtonGlow;

        [SerializeField] private Animator frogAnimator;
        [SerializeField] private Animator catAnimator;

        [SerializeField] private SFX movingSliderSFX;
        [SerializeField] private SFX correctPositionSFX;
        [SerializeField] private SFX cameraButtonSFX;
        [SerializeField] private SFX snapSoundSFX;
        [SerializeField] private SFX downloadingSFX;
        
        private PhotoMinigamePetsPreset selectedGame { get; set; }

        private MinigameDifficulty difficulty;

        private int clickCount;

        private float irisValue;

        private bool isFillingUp;

        /// <summary>
        /// Whichever of the two pet animators is active; the photo sequence freezes and then hides
        /// it.
        /// </summary>
        private Animator currentPetAnimator;

        public override void InitMiniGameWindow(MiniGame owner, Customer customer)
        {
                selectedGame = this.BaseInit<PhotoMinigamePetsPreset, PhotoMinigamePetsState, PhotoMinigamePetsWindow>(owner, customer);
                difficulty = selectedGame.MinigameDifficulty;

                ShowHint();
                // FroggyOffice.IsCat picks the pet, so only one of the two animators is ever
                // active in a session.
                InitPet(FroggyOffice.IsCat);
        }

        public override void OnOpening()
        {
                base.OnOpening();
        }

        private void InitPet(bool isCat)
        {
                frogAnimator.gameObject.SetActive(!isCat);
                catAnimator.gameObject.SetActive(isCat);

                currentPetAnimator = isCat ? catAnimator : frogAnimator;
        }

        public void OnButtonShootClicked()
        { 
                ELRENOR.SFXSingletonPlayer.StaticPlay(cameraButtonSFX, ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);

                buttonShootPhotoHint.SetActive(false);
                HideHint();

                // Suspends the drain in Update while the tween below raises the iris, so the 0.2 s
                // opening is not eaten by depletion.
                isFillingUp = true;

                // Raises irisValue by buttonClickIrisOpenValue from its current value; with 0.3,
                // three quick clicks from 0 reach the 1.0 that triggers the photo.
                LeanTween
                    .value(gameObject, v=>irisValue = v, irisValue, irisValue + buttonClickIrisOpenValue, 0.2f)
                    .setOnComplete(()=>isFillingUp = false);
                LeanTween.alpha(shootButtonGlow, 1f, 0.2f).setLoopPingPong();
        }

        /// <summary>
        /// Maps irisValue onto the iris; at 0.25 the scale sits a quarter of the way from min to
        /// max and the alpha three quarters of the way from min to max. Lerp clamps, so values
        /// above 1 draw as fully open.
        /// </summary>
        private void UpdateIris()
        {
                iris.localScale = Vector2.Lerp(irisScaleMin, irisScaleMax, irisValue);
                irisCanvasGroup.alpha = Mathf.Lerp(irisAlphaMin, irisAlphaMax, 1 - irisValue);
        }

        private bool IsIrisOpen()
        {
                return irisValue >= 1f;
        }

        protected override void Update()
        {
                // Once the photo sequence or the finish has begun, the drain, iris redraw and
                // photo trigger all halt.
                if(stopUpdate)
                {
                        return;
                }

                base.Update();

                if (!isFillingUp)
                {
                        // With the default speed of 0.5 per second, a fully open iris drains to 0
                        // in two seconds; it is clamped so it never goes negative.
                        irisValue -= irisDepletionSpeed * Time.deltaTime;
                        if (irisValue < 0)
                                irisValue = 0;
                }

                UpdateIris();
                if (IsIrisOpen())
                {
                        // The coroutine calls StopUpdate before its first yield, in this same
                        // frame.
                        StartCoroutine(TakePhotoCoroutine());
                }
        }

        /// <summary>
        /// Timed photo sequence of about 2.2 seconds: freeze the pet, flash, upload spinner while
        /// the pet disappears, then the completed screen, and only after that the scoring in
        /// OnGameFinished.
        /// </summary>
        private IEnumerator TakePhotoCoroutine()
        {
                ELRENOR.SFXSingletonPlayer.StaticPlay(correctPositionSFX, ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);

                // Stops further clicks from raising the iris during the sequence.
                shootButton.interactable = false;

               StopUpdate();

                currentPetAnimator.speed = 0f;
        
                
                yield return new WaitForSeconds(.2f);

                photoBlinkGo.SetActive(true);

                ELRENOR.SFXSingletonPlayer.StaticPlay(snapSoundSFX, ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);

                yield return new WaitForSeconds(.2f);

                photoBlinkGo.SetActive(false);

                yield return new WaitForSeconds(.4f);

                ELRENOR.SFXSingletonPlayer.StaticPlay(downloadingSFX, ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
                
                uploadingGo.SetActive(true);

                LeanTween.rotateLocal(uploadingIndicator, new Vector3(0,0,180), 0.5f);

                currentPetAnimator.gameObject.SetActive(false);

                yield return new WaitForSeconds(1f);

                uploadingGo.SetActive(false);

                completedGo.SetActive(true);

                yield return new WaitForSeconds(.4f);

                OnGameFinished();
        }

        public override void OnGameFinished()
        {
                stopUpdate = true;

                // A heart counts for each threshold in heartsTimes below timeLeft; with {10, 20,
                // 30} and 25 seconds left, two hearts score scoreForHeart[1]. The cheat flag
                // grants every heart.
                var hearts =  MiniGameWindow.cheatMinigameSuccess ? heartsTimes.Length : heartsTimes.Count(aHeartTime => aHeartTime < timeLeft);
                int score = 0;

                if (hearts > 0)
                {
                        if (selectedGame.scoreForHeart.Count <= 0)
                        {
                                Debug.LogErrorFormat("Score for heart are not assigned in minigamePreset {0}", selectedGame);
                                // Returns without setting the score, closing the window or raising
                                // the finish event.
                                return;
                        }

                        score = selectedGame.scoreForHeart[hearts - 1];
                        owner.SucceedEventScore = hearts;
                        ELRENOR.GameEventSystem.Events.miniGameSuccess.Invoke(hearts);
                }
                else
                {
                        // Reports failure with the owner's previous FinalScore, before it is
                        // overwritten with 0 below.
                        OnGameFailed(owner.FinalScore);
                        owner.SucceedEventScore = 0;
                }

                owner.FinalScore = score;

                Close();

                ELRENOR.GameEventSystem.Events.miniGameFinished.Invoke(owner);
        }
}
