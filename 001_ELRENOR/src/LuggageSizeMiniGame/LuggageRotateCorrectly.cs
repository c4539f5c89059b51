/*
 * Animator state in which the player drags around the luggage's screen centre to turn it upright.
 * A press at least minTouchDistance from the centre records the luggage angle and the finger
 * angle. While the button is held, the luggage follows the finger's angular change with a slerp
 * catch-up. The angle must stay within rotationTolerance of zero for
 * mustRemainAtCorrectAngleDuration milliseconds, with a pulsing outline meanwhile. Then "correct"
 * fires and window updates stop, and leaving the state snaps the angle back to zero.
 */
using ELRENOR.Core;
using UnityEngine;

namespace LuggageSizeMiniGame
{
    public class LuggageRotateCorrectly : LuggageState
    {
        [SerializeField] private float minTouchDistance = 50f;
        /// <summary>
        /// In milliseconds. It is divided by 1000 to make the countdown in seconds, so 500 gives
        /// 0.5 s.
        /// </summary>
        [SerializeField] private float mustRemainAtCorrectAngleDuration = 500;
        [SerializeField] private float rotationTolerance = 5;
        [SerializeField] private float rotationCatchup = 0.25f;

        private Vector3 FingerOffset => Input.mousePosition - centerOfRotation;

        private Vector2? touchOffset;
        private float angleBeforeTouch;
        private float touchFingerAngle;
        private float correctAngleTimeOut;
        private Vector3 centerOfRotation;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            correctAngleTimeOut = mustRemainAtCorrectAngleDuration/1000;
            // Stored in screen space so it can be compared with Input.mousePosition in
            // FingerOffset.
            centerOfRotation = RectTransformUtility.WorldToScreenPoint(Camera.main, _context.GetCenterOfRotation());
            
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            GetTouchValues();
            if (touchOffset != null)
            {
                SetRotation();
            }

            if (CheckRotation())
            {
                animator.SetTrigger("correct");
                _context.StopUpdate();
            }
        }

        private void SetRotation()
        {
            var offset = (Vector2) FingerOffset;
            var dist = offset.magnitude;
            // Ignores the finger near the centre, where a tiny move swings the atan2 angle widely.
            if (dist >= minTouchDistance)
            {
                var fingerAngle = Mathf.Atan2(offset.y, offset.x);
                // For example, grabbed at 0 rad with the finger now at π/2, addAngle is 90 and the
                // target becomes angleBeforeTouch + 90.
                float addAngle = (fingerAngle - touchFingerAngle)*Mathf.Rad2Deg;

                _context.SetRotationAngle(addAngle + angleBeforeTouch, rotationCatchup);
            }
        }

        private void GetTouchValues()
        {
            if (Input.GetMouseButtonDown(0))
            {
                var offset = (Vector2) FingerOffset;
                var dist = offset.magnitude;
                if (dist >= minTouchDistance)
                {
                    touchOffset = offset;
                    angleBeforeTouch = _context.GetRotationAngle();
                    touchFingerAngle = Mathf.Atan2(offset.y, offset.x);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                touchOffset = null;
            }
        }

        private bool CheckRotation()
        {
            var wantedAngle = _context.GetRotationAngle();
            // Normalises the 0 to 360 euler angle into the range -180 to 180, so 350 becomes -10
            // and passes a tolerance of 5 only when close to upright.
            for (; wantedAngle > 180; wantedAngle -= 360)
            {
            }

            for (; wantedAngle < -180; wantedAngle += 360)
            {
            }

            var isCorrect = Mathf.Abs(wantedAngle) < rotationTolerance;
            if (isCorrect)
            {
                // Multiplies the remaining fraction by |sin(t·10)|. With 0.25 s left of 0.5 s this
                // gives 0.5 × |sin 2.5| ≈ 0.30.
                float intensity = correctAngleTimeOut*1000/mustRemainAtCorrectAngleDuration;
                intensity *= Mathf.Abs( Mathf.Sin(correctAngleTimeOut * 10));
                _context.UpdateOutline(intensity);
                correctAngleTimeOut -= Time.deltaTime;
                if (correctAngleTimeOut <= 0)
                {
                    return true;
                }
            }
            else
            {
                // Leaving the tolerance restores a fully opaque outline and restarts the full
                // countdown.
                _context.UpdateOutline(1f);
                correctAngleTimeOut = mustRemainAtCorrectAngleDuration/1000;
            }

            return false;
        }


        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // A catch-up of 1 makes SetRotationAngle set the rotation at once, with no slerp.
            _context.SetRotationAngle(0,1);
            base.OnStateExit(animator, stateInfo, layerIndex);
        }
    }
    
}
