/*
 * Shows one flight as a button. Initialize fills in the hall letter, destination name, flag and
 * boarding time, caches the button and its texts, and routes clicks back to the game with this
 * button's index. Correct and Error each start a ClickAnim coroutine that blends the button image
 * and texts towards set colours along a curve. When it ends, the button either returns to its
 * original colours and enabled state or keeps the target colours and stays disabled.
 */
using System.Collections;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace InformationDevice
{   
    public class FlightButton : ELRENORMono
    {
        [SerializeField] private TextMeshProUGUI destination;
        [SerializeField] private TextMeshProUGUI boardTime;
        [SerializeField] private GameObject hallGroup;
        [SerializeField] private Image flag;
        [SerializeField] private string hallFormat = "Hall {0}";
        /// <summary>
        /// Looked up in Initialize rather than assigned in the inspector.
        /// </summary>
        private TextMeshProUGUI hallText;

        private Button   myButton;
        private TextMeshProUGUI[] myTexts;
        private int      myIndex;
        private InformationDeviceMiniGame myGame;
        [SerializeField] private ClickAnim errorClic;
        [SerializeField] private ClickAnim correctClic;

        private void OnClick()
        {
            myGame.OnButtonClicked(myIndex);
        }

        public void Initialize(int index, PossibleFlight flight, InformationDeviceMiniGame game)
        {
            // Includes inactive children, so the text is found even while hallGroup is hidden.
            hallText = hallGroup.GetComponentInChildren<TextMeshProUGUI>(true);
            // 0x41 is 'A', so index 0 becomes "Hall A" and index 2 becomes "Hall C".
            hallText.text  = string.Format(hallFormat, (char)(0x41 + index));
            destination.text = flight.selectedDestination.name;
            flag.sprite      = flight.selectedDestination.flag;
            boardTime.text   = flight.selectedBoardTime.timeText;
            myTexts          = GetComponentsInChildren<TextMeshProUGUI>(true);
            myButton         = GetComponentInChildren<Button>(true);
            myIndex          = index;
            myGame           = game;
            // With no Button child, no listener is attached and the button never reports clicks.
            if (myButton)
            {
                myButton.onClick.AddListener(OnClick);
            }
        }

        /// <summary>
        /// Depends on Initialize having cached myButton and myTexts.
        /// </summary>
        public void Correct()
        {
            StartCoroutine(correctClic.PlayAnim(myButton, myTexts));
        }
        
        public void Error()
        {
            StartCoroutine(errorClic.PlayAnim(myButton, myTexts));
        }

        public void ShowHall()
        {
            hallGroup.SetActive(true);
        }
        public void HideHall()
        {
            hallGroup.SetActive(false);
        }

        public void SetButtonEnable(bool state)
        {
            if (myButton)
            {
                myButton.enabled = state;
            }
        }

        /// <summary>
        /// Duration is in milliseconds. keepEnabledAfterPlay decides whether the button returns to
        /// its start colours and becomes clickable again.
        /// </summary>
        [System.Serializable]
        public struct ClickAnim
        {
            [SerializeField] private Color imageColor;
            [SerializeField] private Color textColor;
            [SerializeField] private AnimationCurve curve;
            [SerializeField] private int            duration;
            [SerializeField] private bool           keepEnabledAfterPlay;
            public IEnumerator PlayAnim(Button myButton, TextMeshProUGUI[] myTexts)
            {
                // A missing curve, or one with fewer than two keys, ends the animation at once and
                // leaves the button untouched.
                if (curve == null)
                {
                    yield break;
                }
                if (curve.length < 2)
                {
                    yield break;
                }
                
                // Disabled during the animation so that it cannot be clicked again.
                myButton.enabled = false;
                float time = 0f;
                Image imageToFlash = myButton.image;
                Color buttonColor = imageToFlash.color;
                // The start colour is read from the first text only and blended into every text,
                // so myTexts must not be empty.
                Color textColor = myTexts[0].color;

                // For example, duration 500 gives endTime 0.5 s, and at time 0.25 the curve is
                // evaluated at 0.5.
                float endTime = duration / 1000f;
                while (time < endTime)
                {
                    myButton.image.color = Color.Lerp(buttonColor, imageColor, curve.Evaluate(time/endTime));
                    for (int i = 0; i < myTexts.Length; i++)
                    {
                        myTexts[i].color = Color.Lerp(textColor, this.textColor, curve.Evaluate(time/endTime));
                    }
                    yield return null;
                    // Time advances after the yield, so the first frame uses curve position 0.
                    time += Time.deltaTime;
                }

                // The final colours are set exactly, because the loop stops before the curve
                // reaches its end.
                imageToFlash.color = keepEnabledAfterPlay ? buttonColor : imageColor;
                for (int i = 0; i < myTexts.Length; i++)
                {
                    myTexts[i].color = keepEnabledAfterPlay ? textColor : this.textColor;
                }
                myButton.enabled   = keepEnabledAfterPlay;
            }
        }
    }
}
