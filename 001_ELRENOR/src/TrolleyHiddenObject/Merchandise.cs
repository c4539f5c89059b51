/*
 * A clickable item in the trolley game. A click flashes the button image from white toward green
 * if this is the asked item, or red otherwise, then fades its alpha out. After that the item
 * deactivates itself and raises delayedClick, which the window uses to score the click. Both
 * phases use unscaled time, so they run even while the time scale is zero.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TrolleyHiddenObject
{
    [RequireComponent(typeof(Button))]
    public class Merchandise : ELRENORMono
    {
        private Button button;
        public UnityEvent delayedClick;
        /// <summary>
        /// Set by the window when the item is spawned; it picks the flash colour.
        /// </summary>
        public bool IsAsked { get; set; }
        public Color correct = Color.green;
        public Color error = Color.red;
        public AnimationCurve flashCurve;
        public AnimationCurve fadeCurve;
        /// <summary>
        /// Converted to seconds in FireClicked; for example, 300 becomes 0.3.
        /// </summary>
        public int flashDuration = 300; // ms
        public int fadeDuration = 300; // ms

        protected void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(Clicked);
        }

        private void Clicked()
        {
            StartCoroutine(FireClicked());
        }

        private IEnumerator FireClicked()
        {
            var flash = flashDuration / 1000f;

            var color = IsAsked ? correct : error;
            var time = 0f;
            while (time < flash)
            {
                button.image.color = Color.Lerp(Color.white, color, flashCurve.Evaluate(time / flash));
                time += Time.unscaledDeltaTime;
                yield return null;
            }

            // The fade starts from whatever colour the flash ended on.
            color = button.image.color;
            time = 0f;
            var fade = fadeDuration / 1000f;
            var alpha = color.a;
            while (time < fade)
            {
                // The colour's alpha is multiplied by the curve, so a curve falling from 1 to 0
                // fades the image fully out.
                color.a = alpha * fadeCurve.Evaluate(time / fade);
                button.image.color = color;
                time += Time.unscaledDeltaTime;
                yield return null;
            }
            // delayedClick fires only after the item is hidden, so listeners see the item already
            // gone.
            gameObject.SetActive(false);
            delayedClick.Invoke();
        }
    }
}
