/*
 * Runs the four-step vault minigame. Init clears the scores, draws the pad digits, shows the hint,
 * prepares the first step, resumes updating after startGameDelay and starts the beep loop. Each
 * step looks up the dial angle for the pad at index step, places a selection mark at that angle
 * and sets currentNumber. A matching key press through OnKeyInput turns the dial, marks the pad
 * correct and advances the step. After the fourth step the dial shows as unlocked, and
 * OnGameFinished turns the time left into hearts and a score.
 */
using DG.Tweening;
using PellaNo;
using ELRENOR;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;


namespace office
{
    public class OfficeVaultMinigameWindow : MiniGameWindow
    {
        [Serializable]
        public class RotationData
        {
            public int Number;
            public float Rotation;
        }

        [Header("Keypads")]
        [SerializeField]
        private List<OfficeVaultMinigameKeypad> keypads;

        [SerializeField] private float startGameDelay = 1.3f;

        [SerializeField]
        private OfficeVaultMinigameDial dial;

        [SerializeField]
        private List<RotationData> rotationData;

        [SerializeField]
        private Transform selectionMark;

        [SerializeField]
        private Transform selectionMarksParent;

        [SerializeField]
        private Sprite safeDialUnlockedSprite;

        [SerializeField]
        private Image safeDialImage;

        /// <summary>
        /// Init indexes this by keypad index, so at most four keypads can be initialized.
        /// </summary>
        private int[] numbers = new int[4];

        private int step;

        /// <summary>
        /// Digit of the pad the player must press now; keys compare against it before calling
        /// OnKeyInput.
        /// </summary>
        public int currentNumber;

        public int keyColoringDelay;

        private float currentRotation;

        private Coroutine beepCoroutine;

        private OfficeVaultMinigamePreset selectedGame { get; set; }
        public override System.Type PresetType => typeof(OfficeVaultMinigamePreset);

        public override void InitMiniGameWindow(MiniGame owner, Customer customer)
        {
            selectedGame = base.BaseInit<OfficeVaultMinigamePreset, OfficeVaultState, OfficeVaultMinigameWindow>(owner, customer);

            Init();
        }

        public void Init()
        {
            owner.SucceedEventScore = 0;
            owner.FinalScore = 0;

            GenerateRandomNumbers();

            for (int i = 0; i < keypads.Count; i++)
            {
                var keypad = keypads[i];
                keypad.Init(numbers[i]);
            }

            ShowHint();

            InitStep();

            Invoke("ResumeUpdate", startGameDelay);

            beepCoroutine = StartCoroutine(BeepSound());
        }

        public override void ShowHint()
        {
            // Puts the hint half a unit right of and below the last keypad.
            hintInfo.Position = keypads[keypads.Count - 1].transform.position + new Vector3(.5f, -.5f);

            base.ShowHint();
        }


        public override void Close()
        {
            base.Close();

            if (beepCoroutine != null)
            {
                StopCoroutine(beepCoroutine);
                beepCoroutine = null;
            }
        }

        IEnumerator BeepSound()
        {
            // Stops once all four steps are done, and Close stops it earlier. Each beep waits 1
            // second and uses the red sound once any pad has raised AlertGlow; otherwise it waits
            // 1.5 seconds and uses the yellow sound.
            while (step < 4)
            {
                yield return new WaitForSeconds(OfficeVaultMinigameKeypad.AlertGlow ? 1f : 1.5f);

                var sfx = OfficeVaultMinigameKeypad.AlertGlow ? GameParameters.Instance.OfficeSafePulsingLightRedSFX :
                                            GameParameters.Instance.OfficeSafePulsingLightYellowSFX;

                SFXSingletonPlayer.StaticPlay(sfx, GameParameters.Instance.miniGameAMG);
            }


            yield return null;
        }



        public void StepComplited()
        {
            SFXSingletonPlayer.StaticPlay(GameParameters.Instance.OfficeSafeMoveSFX, GameParameters.Instance.miniGameAMG);


            // First throws if no pad holds currentNumber.
            OfficeVaultMinigameKeypad keypad = keypads.First(x => x.GetPadNumber() == currentNumber);

            step++;

            GameEventSystem.Events.closeMinigameHint.Invoke();

            keypad.OnCorrect();
            // Four correct pads unlock the safe; otherwise the next pad's step is prepared.
            if (step >= 4)
            {
                StartCoroutine(SafeUnlockCoroutine());

                return;
            }

            InitStep();
        }

        IEnumerator SafeUnlockCoroutine()
        {
            StopUpdate();

            safeDialImage.sprite = safeDialUnlockedSprite;

            yield return new WaitForSeconds(0.3f);

            OnGameFinished();
        }

        private void InitStep()
        {
            // rotationData needs an entry for every digit that can be drawn, or First throws.
            currentRotation = rotationData.First(x => x.Number == keypads[step].GetPadNumber()).Rotation;

            dial.SetStepRotation(currentRotation);

            HighlightSelection();

            currentNumber = keypads[step].GetPadNumber();

        }

        private void HighlightSelection()
        {
            // A new mark is instantiated each step, and earlier marks are not removed.
            Transform mark = Instantiate(selectionMark, selectionMarksParent);

            mark.localEulerAngles = new Vector3(0, 0, -currentRotation);

            mark.gameObject.SetActive(true);

            dial.SetProximityHighlight(mark.GetComponent<Image>());


        }

        public override void OnGameFinished()
        {

            stopUpdate = true;

            // Counts the heart thresholds still beaten by timeLeft: with heartsTimes {10, 20, 30}
            // and 25 seconds left the count is 2, which picks scoreForHeart[1].
            int finalTime = MiniGameWindow.cheatMinigameSuccess 
                ? heartsTimes.Length  // Get max score if cheat enabled 
                : heartsTimes.Count(aHeartTime => aHeartTime < timeLeft);

            int finalScore = 0;
            if (finalTime > 0)
            {
                // An empty scoreForHeart logs an error and returns before Close and
                // miniGameFinished run.
                if(    selectedGame.scoreForHeart.Count <= 0 )
                {
                    Debug.LogErrorFormat( "Score for heart are not assigned in minigamePreset {0}", selectedGame );
                    return;
                }
                    // scoreForHeart needs at least as many entries as there are hearts that can be
                    // earned.
                    finalScore = selectedGame.scoreForHeart[ finalTime - 1 ];
                    
                    if( selectedGame.ShouldTriggerSuccessEvent ) {
                        owner.SucceedEventScore = finalTime;
                        GameEventSystem.Events.miniGameSuccess.Invoke(finalTime);
                    }
                    
                }
                else {
                    // With no hearts left the game fails, and the score stays 0.
                    OnGameFailed(owner.FinalScore);
                }

            owner.FinalScore = finalScore;


            Close();

            GameEventSystem.Events.miniGameFinished.Invoke(owner);
        }

        private void GenerateRandomNumbers()
        {
            for (int i = 0; i < numbers.Length; i++)
            {
                int maxTries = 0;

                // Random.Range with ints excludes the upper bound, so digits run from 1 to 9. A
                // drawn digit already in the array is redrawn, for up to 30 retries; the zeros
                // still in the array never clash, because 0 is never drawn.
                int rand = Random.Range(1, 10);

                while (numbers.Contains(rand))
                {
                    rand = Random.Range(1, 10);

                    maxTries++;

                    if (maxTries > 30)
                    {
                        //can't create different numbers
                        rand = numbers[0]++;
                        break;
                    }
                }

                numbers[i] = rand;
            }
        }

        public void OnKeyInput(int number)
        {
            SFXSingletonPlayer.StaticPlay(GameParameters.Instance.OfficeSafePadKeySFX, GameParameters.Instance.miniGameAMG);
            // The key sound plays before this check, so ignored presses still sound. The step cap
            // keeps late presses from reaching past the last pad.
            if (number != currentNumber || step >= 4)
            {
                return;
            }

            dial.RotateTo(currentRotation);
            StepComplited();
        }
    }
}
