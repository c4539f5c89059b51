/*
 * Runs the X-ray frequency search as an animator state. Slider moves recolour the X-ray view from
 * a gradient and fade the hidden items in as the value nears the target. Each move also restarts a
 * hold timer. The "FrequencyFound" trigger fires only once the slider has stayed within tolerance
 * for the preset's win duration. Leaving the state plays the found feedback and reveals every
 * item.
 */
using UnityEngine;
using UnityEngine.Events;

namespace XRayMiniGame
{
    public class LookForFrequency : XRayMiniGameState
    {
        private float correctPosition;
        private float currentPosition;
        private int timeToWin;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _context.slider.onValueChanged.AddListener(OnValueChanged);
            correctPosition = _context.selectedGame.correctPosition.Value;
            // Setting the value can invoke OnValueChanged, which is registered just above.
            _context.slider.value = 0;
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _context.sliderAnimator.SetTrigger("Found");
            _context.OnGameCorrect(_context.slider.handleRect.transform, "minigameClickParticlesPool", true);
            _context.sliderControl.FoundFrequency();
            // Removes every listener on the slider, not just the one added here.
            _context.slider.onValueChanged.RemoveAllListeners();
            foreach (var item in _context.toFind)
            {
                item.Found();
            }
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (Mathf.Abs(correctPosition - currentPosition) < _context.selectedGame.tolerance)
            {
                // Example: winDuration 1000 with the last move at 5.2 s sets timeToWin to 6200 ms,
                // so the trigger fires after 6.2 s if the slider has not moved.
                if ((int)(Time.time * 1000) > timeToWin)
                {
                    animator.SetTrigger("FrequencyFound");
                }
            }            
        }

        void OnValueChanged(float v)
        {
            currentPosition = v;
            timeToWin = _context.selectedGame.winDuration + (int)(Time.time * 1000);
            // The gradient is sampled in reverse, so a slider value of 0 reads the gradient's end.
            var color = _context.gradient.Evaluate(1 - v);

            _context.xrayContainer.SetColor(color);

            // Example: with visibleThreshold 0.2 and a gap of 0.05, alpha is 1 - 0.25 = 0.75. A
            // gap of 0.2 or more gives 0.
            var alpha = 1- Mathf.Clamp01(Mathf.Abs(currentPosition - correctPosition) / _context.selectedGame.visibleThreshold);
            foreach (var item in _context.toFind)
            {
                item.SetAlphaAndBackgroundColor(alpha, color);
            }
        }
    }
}
