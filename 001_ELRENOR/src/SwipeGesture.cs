/*
 * Drives swipe and tap minigame gestures. CreateGestureAction picks one of five private
 * GestureAction components on the cursor object according to the gesture type, disables the
 * others, then initializes the chosen one and enables it. All five derive from SwipeGestureAction,
 * which sets up the arrow, reads the start and end transforms and measures the finger as a
 * projection onto the start-to-end line. They differ in how that projection feeds Progress: a
 * one-way swipe that only rises, a filled slider, and a back-and-forth loop counted down through
 * CountToGo. The other two are gauges that drain every frame through UpdateGauge and refill by
 * swiping or tapping.
 */
using System;
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class SwipeGesture : BaseGesture
{
    [SerializeField]
    Transform start;
    [SerializeField]
    Transform end;
    [SerializeField]
    private Image arrow;
    [SerializeField]
    private Sprite singleSwipeArrow;
    [SerializeField]
    private Sprite loopSwipeArrow;


    /// <summary>
    /// Starting Progress of the tap gauge; the swipe gauge uses the next field.
    /// </summary>
    [SerializeField]
    private float initialTouchGaugeProgress = 0.25f;
    [SerializeField]
    private float initialSwipeGaugeProgress = 0.25f;
    

    protected override void CreateGestureAction(GestureParameters parameters)
    {
        var go = cursor.gameObject;
        var singleSwipeGestureAction = go.GetComponent<SingleSwipeGestureAction>();
        var loopSwipeGestureAction = go.GetComponent<LoopSwipeGestureAction>();
        var gaugeSwipeGestureAction = go.GetComponent<GaugeSwipeGestureAction>();
        var gaugeTouchGestureAction = go.GetComponent<GaugeTouchGestureAction>();
        var sliderSwipeGestureAction = go.GetComponent<SliderSwipeGestureAction>();

        // Every existing action is disabled first, so only the one chosen below stays active when
        // the gesture type changes on the same cursor.
        if (loopSwipeGestureAction)
        {
            loopSwipeGestureAction.enabled = false;
        }
        if (gaugeSwipeGestureAction)
        {
            gaugeSwipeGestureAction.enabled = false;
        }
        if (singleSwipeGestureAction)
        {
            singleSwipeGestureAction.enabled = false;
        }
        if (gaugeTouchGestureAction)
        {
            gaugeTouchGestureAction.enabled = false;
        }

        if (sliderSwipeGestureAction)
        {
            sliderSwipeGestureAction.enabled = false;
        }
        

        switch (parameters.gestureType)
        {
            case GestureType.SingleSwipe:
                // Unity components override ==, so a destroyed or missing component still counts
                // as non-null to ??. The implicit bool check is used instead for that reason.
                singleSwipeGestureAction = singleSwipeGestureAction ? singleSwipeGestureAction : go.AddComponent<SingleSwipeGestureAction>();
                singleSwipeGestureAction.InitSwipe(this, parameters);
                gestureAction = singleSwipeGestureAction;
                break;
            case GestureType.LoopSwipe:
                loopSwipeGestureAction = loopSwipeGestureAction ? loopSwipeGestureAction : go.AddComponent<LoopSwipeGestureAction>();
                loopSwipeGestureAction.InitSwipe(this, parameters);
                gestureAction = loopSwipeGestureAction;
                break;
            case GestureType.GaugeSwipe:
                gaugeSwipeGestureAction = gaugeSwipeGestureAction ? gaugeSwipeGestureAction : go.AddComponent<GaugeSwipeGestureAction>();
                gaugeSwipeGestureAction.InitSwipe(this, parameters);
                gestureAction = gaugeSwipeGestureAction;
                break;
            case GestureType.GaugeTouch:
                gaugeTouchGestureAction = gaugeTouchGestureAction ? gaugeTouchGestureAction : go.AddComponent<GaugeTouchGestureAction>();
                gaugeTouchGestureAction.InitSwipe(this, parameters);
                gestureAction = gaugeTouchGestureAction;
                break;
            case GestureType.SliderSwipe:
                sliderSwipeGestureAction = sliderSwipeGestureAction ? sliderSwipeGestureAction : go.AddComponent<SliderSwipeGestureAction>();
                sliderSwipeGestureAction.InitSwipe(this, parameters);
                gestureAction = sliderSwipeGestureAction;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Enabled only after InitSwipe, so the action starts running with its state already set.
        gestureAction.enabled = true;
    }

    /// <summary>
    /// Shared base for the five actions. InitSwipe caches the line from the start transform to the
    /// end transform, and GetFingerProgress measures the finger against that line.
    /// </summary>
    private abstract class SwipeGestureAction : GestureAction
    {
        protected Vector2 startPosition;
        private Vector2 endPosition;
        protected Vector2 startToEnd;
        float startToEndSquareMagniture;
        protected float z;

        public virtual void InitSwipe(SwipeGesture swipeGesture, GestureParameters parameters)
        {
            BaseInit(swipeGesture, parameters);
            // The arrow is shown for swipe gestures and hidden for touch ones.
            swipeGesture.arrow.gameObject.SetActive(!parameters.IsTouch);

            z = swipeGesture.transform.position.z;
            

            var sd = parameters.swipeDirection;
            // Without an arbitrary angle, the arrow turns 90 degrees per enum step of
            // swipeDirection, so step 2 gives 180. Every step above 0 also flips the arrow
            // vertically through scaleY.
            float angle = parameters.arbitraryAngle ? parameters.angle : 90 * (int)sd;


            float scaleY = (int) sd > 0 ? -1 : 1;
            swipeGesture.arrow.transform.localScale = new Vector3(1, scaleY, 1);
            swipeGesture.arrow.transform.localEulerAngles = new Vector3(0, 0, angle);

            startPosition = swipeGesture.start.position;
            fingerPosition = startPosition;
            HandlePosition = new Vector3(startPosition.x, startPosition.y, z);
            endPosition = swipeGesture.end.position;
            startToEnd = endPosition - startPosition;
            startToEndSquareMagniture = startToEnd.sqrMagnitude;

            if (parameters.gestureType == GestureType.SliderSwipe)
            {
                // This lookup needs the cursor to have a child named Cursor; a missing Arrow under
                // it is tolerated.
                var cursorElement = swipeGesture.cursor.transform.Find("Cursor").transform.Find("Arrow");
                if (cursorElement != null)
                {
                    cursorElement.localEulerAngles = new Vector3(0, 0, angle);
                }
            }

            if (parameters.gestureType == GestureType.LoopSwipe)
            {
                // Loop swipes start with the handle at the midpoint of the line.
                HandlePosition = startPosition + 0.5f * startToEnd;
            }
        }

        /// <summary>
        /// Projects the finger's offset onto the start-to-end vector and divides by that vector's
        /// squared length. This gives 0 at the start, 0.5 at the midpoint and 1 at the end, with
        /// negative values behind the start and values above 1 past the end. Start and end must
        /// differ, or the division gives a non-finite value.
        /// </summary>
        protected float GetFingerProgress()
        {
            var startToFinger = fingerPosition - startPosition;
            var progress = Vector2.Dot(startToFinger, startToEnd) / startToEndSquareMagniture;
            return progress;
        }
    }

    private class SingleSwipeGestureAction : SwipeGestureAction
    {
        public override void InitSwipe(SwipeGesture owner, GestureParameters parameters)
        {
            base.InitSwipe(owner, parameters);
            owner.arrow.sprite = owner.singleSwipeArrow;
        }

        protected override void OnDrag()
        {
            var p = GetFingerProgress();
            // Progress only ever rises, so dragging back does not undo it.
            if (p > Progress)
            {
                Progress = p;
            }

            // The handle follows the owner's TotalProgress, not the raw finger position.
            var delta = startToEnd * owner.TotalProgress;
            HandlePosition =
                new Vector3(startPosition.x + delta.x, startPosition.y + delta.y, z);
            
            // Sends the raw, unclamped projection.
            GameEventSystem.Events.minigameCircleSpin.Invoke(p);
        }

        public override Vector3 GetAntPos(float f)
        {
            // Returns the point at fraction f along the line, in the gesture's z plane.
            return new Vector3(startPosition.x + f * startToEnd.x, startPosition.y + f * startToEnd.y, z);
        }
    }
    
    private class SliderSwipeGestureAction : SwipeGestureAction
    {
        private Transform slider;
        private Image fillImage;
        
        public override void InitSwipe(SwipeGesture owner, GestureParameters parameters)
        {
            base.InitSwipe(owner, parameters);
            
            slider = owner.arrow.transform;
            fillImage = slider.Find("SliderFill").GetComponent<Image>();
            fillImage.fillAmount = 0;
        }

        protected override void OnDrag()
        {
            var p = GetFingerProgress();
            if (p > Progress)
            {
                Progress = p;
            }

            var delta = startToEnd * owner.TotalProgress;
            HandlePosition =
                new Vector3(startPosition.x + delta.x, startPosition.y + delta.y, z);

            // The fill mirrors the retained Progress, not the current finger position.
            fillImage.fillAmount = Progress;
            
            GameEventSystem.Events.minigameCircleSpin.Invoke(p);
        }

        public override Vector3 GetAntPos(float f)
        {
            return new Vector3(startPosition.x + f * startToEnd.x, startPosition.y + f * startToEnd.y, z);
        }
    }

    /// <summary>
    /// Counts back-and-forth strokes: each completed leg decrements CountToGo and reverses the
    /// direction.
    /// </summary>
    private class LoopSwipeGestureAction : SwipeGestureAction
    {
        private bool forward;
        protected float localProgress;


        public override void InitSwipe(SwipeGesture owner, GestureParameters parameters)
        {
            base.InitSwipe(owner, parameters);
            localProgress = 0;
            forward = true;
            owner.arrow.sprite = owner.loopSwipeArrow;
            // Places the count label at the midpoint, shifted sideways by a quarter of the line's
            // length along its perpendicular.
            var pos = (startPosition + 0.5f * startToEnd + 0.25f * new Vector2(-startToEnd.y, startToEnd.x));
            owner.countText.transform.position = new Vector3(pos.x, pos.y, z);
        }

        protected override void OnDrag()
        {
            var p = GetFingerProgress();
            
            var oldProgress = localProgress;

            bool completed = false;

            
            // A forward leg completes when the finger reaches the end, or when it moves back after
            // localProgress has passed gameTolerance. With gameTolerance 0.8 and localProgress
            // 0.85, a finger at 0.7 completes the leg without lowering localProgress. The backward
            // leg mirrors this, completing at 0 or on a reversal at or below 1 - gameTolerance.
            if (forward)
            {
                if (p >= localProgress)
                {
                    localProgress = Mathf.Min(p, 1);
                    if (localProgress >= 1)
                    {
                        completed = true;
                    }
                }
                else
                {
                    if (localProgress >= gameTolerance)
                    {
                        completed = true;
                    }
                }
            }
            else
            {
                if (p < localProgress)
                {
                    localProgress = Mathf.Max(0, p);
                    if (localProgress <= 0)
                    {
                        completed = true;
                    }
                }
                else
                {
                    if (localProgress <= 1 - gameTolerance)
                    {
                        completed = true;
                    }
                }
            }

            if (completed)
            {
                owner.CountToGo--;
                forward = !forward;
            }

            
            // oldProgress now holds the distance moved during this drag, divided across
            // wantedCount. With wantedCount 3, a full leg from 0 to 1 adds one third to Progress.
            oldProgress = Mathf.Abs(oldProgress - localProgress);
            if (oldProgress > 0)
            {
                Progress += oldProgress / owner.wantedCount;
            }

            var delta = startToEnd * localProgress;

            HandlePosition =
                new Vector3(startPosition.x + delta.x, startPosition.y + delta.y, z);
            
            GameEventSystem.Events.minigameCircleSpin.Invoke(localProgress);
        }

        public override float AnimProgress
        {
            get
            {
                // In Local mode, the animation tracks progress within the current stroke rather
                // than across the whole gesture.
                return owner.animationProgressType == GestureParameters.AnimationProgressType.Local ? localProgress : base.AnimProgress;
            }
        }

        public override Vector3 GetAntPos(float f)
        {
            // On backward legs the path is mirrored, so f still runs in the direction of the
            // current stroke.
            if (!forward)
            {
                f= 1 - f;
            }
            return new Vector3(startPosition.x + f * startToEnd.x, startPosition.y + f * startToEnd.y, z);
        }
    }

    /// <summary>
    /// A single-count loop whose Progress drains every frame and rises with finger movement.
    /// </summary>
    private class GaugeSwipeGestureAction : LoopSwipeGestureAction
    {
        float decreaseSpeed;
        private bool hadForwardProgress;
        private bool hadBackwardProgress;

        public override void InitSwipe(SwipeGesture owner, GestureParameters parameters)
        {
            base.InitSwipe(owner, parameters);
            // Forces a single count, whatever count the parameters give.
            owner.wantedCount = 1;
            owner.CountToGo = 1;

            decreaseSpeed = parameters.decreaseSpeed;
            hadForwardProgress = false;
            hadBackwardProgress = false;


            Progress = owner.initialSwipeGaugeProgress;
        }

        protected override void OnDrag()
        {
            // Clamped to the range 0 to 1, unlike the parent class's projection.
            var p = Mathf.Clamp01(GetFingerProgress());

            var delta = p - localProgress;
            
            if (delta > 0)
            {
                hadForwardProgress = true;
            }
            
            if (delta < 0)
            {
                hadBackwardProgress = true;
            }

            delta = Mathf.Abs(delta);

            localProgress = p;

            var gaugePosition = startPosition + startToEnd * localProgress;
            HandlePosition = gaugePosition.ToXY(z);

            // Nothing is gained until the finger has moved both ways at least once. After that,
            // every movement in either direction adds its size, or the increase curve evaluated at
            // that size.
            if (hadBackwardProgress && hadForwardProgress)
            {
                Progress += increaseCurve == null ? delta : increaseCurve.Evaluate(delta);
                GameEventSystem.Events.minigameCircleSpin.Invoke(localProgress);
            }
            
        }

        

        public override Vector3 GetAntPos(float f)
        {
            // Flips every half second: (int)(Time.time * 2) & 1 is 0 for times 0 to 0.5, 1 to 1.5
            // and so on. In those intervals the path is reversed.
            var i = (int) (Time.time * 2) & 1;

            if (i == 0)
            {
                f = 1 - f;
            }
            return new Vector3(startPosition.x + f * startToEnd.x, startPosition.y + f * startToEnd.y, z);
        }

        
        /// <summary>
        /// Unity calls this every frame while the component is enabled, and it passes decreaseSpeed
        /// to UpdateGauge.
        /// </summary>
        void Update()
        {
            UpdateGauge(decreaseSpeed);
        }
    }
    
    /// <summary>
    /// Tap-driven gauge. Dragging does nothing, and CursorDraged always reads false and ignores
    /// writes. Unity's event system calls OnPointerClick when this object is tapped.
    /// </summary>
    private class GaugeTouchGestureAction : SwipeGestureAction, IPointerClickHandler
    {
        float decreaseSpeed;
        
        protected override void OnDrag()
        {
        }

        public override bool CursorDraged
        {
            get
            {
                return false;
            }
            protected set
            {
            }
        }


        public override void InitSwipe(SwipeGesture swipe, GestureParameters parameters)
        {
            base.InitSwipe(swipe, parameters);
            
            decreaseSpeed = parameters.decreaseSpeed;

            // Replaces the start position set by the base class, placing the handle on the
            // gesture's own transform.
            HandlePosition = owner.transform.position;
            Progress = swipe.initialTouchGaugeProgress;

        }

        public override Vector3 GetAntPos(float f)
        {
            // Returns a fixed point at 1e5 on every axis, whatever f is.
            return new Vector3(1e5f, 1e5f, 1e5f);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Each tap adds 0.5, or the increase curve evaluated at the current Progress, so the
            // gain can depend on how full the gauge already is.
            Progress += increaseCurve == null ? 0.5f : increaseCurve.Evaluate(Progress);
        }
        
        void Update()
        {
            UpdateGauge(decreaseSpeed);
        }
    }
}
