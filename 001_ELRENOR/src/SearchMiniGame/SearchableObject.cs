/*
 * A hidden item in the search game. The scene copy acts as a prototype: Clone places a hidden copy
 * at a random point from a SearchPositions set, together with a metallic indicator on the window's
 * top bar. Found turns on the item's animator, hides the indicator and stores the slot to fly to.
 * StartMove then eases the item to that slot and reparents it to the top bar. Found must run
 * before StartMove, because StartMove uses the stored slot.
 */
using System.Collections;
using UnityEngine;

namespace SearchMiniGame
{
    public class SearchableObject : ELRENOR.ELRENORMono
    {
        /// <summary>
        /// Travel time in milliseconds; MoveTo divides it by 1000.
        /// </summary>
        [SerializeField] private int travelDuration = 333;
        [SerializeField] private CanvasGroup myCanvasGroup;
        /// <summary>
        /// Set on the prototype and applied to both the clone and its indicator.
        /// </summary>
        private Quaternion rotation;
        /// <summary>
        /// Can be null
        /// </summary>
        [SerializeField] private Animator myAnimator;

        private AnimationCurve easeCurve;
        private SearchMiniGameWindow context;

        private Vector3 targetPosition;
        private GameObject indicatorGameObject;

        public SearchPositionIndicator indicator { get; private set; }

        private void Awake()
        {
            // Awake also runs on each clone when it is instantiated, so every clone starts
            // invisible with its animator off.
            myCanvasGroup = GetComponent<CanvasGroup>();
            myCanvasGroup.alpha = 0;
            myAnimator = GetComponent<Animator>();
            if (myAnimator)
            {
                myAnimator.enabled = false;
            }
        }

        public SearchableObject Clone(SearchPositions searchPosition, AnimationCurve easeCurve, SearchMiniGameWindow _context)
        {
            var position = searchPosition.GetRandomPosition();
            // Zero z keeps the clone and its indicator on the canvas plane that the magnetometer
            // measures in.
            position.z = 0;
            rotation = Quaternion.identity;
            var clone = Instantiate(this, _context.transform, false);
            var t = clone.transform;
            t.position = position;
            t.localRotation = rotation;
            t.localScale = Vector3.one;
            clone.context = _context;
            // The indicator is created at the same world point but under topBarParent, which
            // Magnetometer.Detect fades by distance.
            clone.indicatorGameObject = Instantiate(_context.metallicIndicator, position, rotation, _context.topBarParent);
            clone.indicator = clone.indicatorGameObject.EnsureExists<SearchPositionIndicator>();
            clone.easeCurve = easeCurve;
            return clone;
        }

        public void Found(Vector3 targetPos)
        {

            if (myAnimator)
            {
                myAnimator.enabled = true;
            }

            indicatorGameObject.SetActive(false);

            targetPosition = targetPos;
        }

        public void StartMove()
        {
            StartCoroutine(MoveTo(targetPosition));
        }

        private IEnumerator MoveTo(Vector3 targetPosition)
        {
            var duration = travelDuration / 1000f;
            var startPosition = transform.position;
            var time = 0f;

            while (time < 0.7f)
            {
                yield return null;

                time += Time.deltaTime;
                // Example: travelDuration 333 gives a duration of 0.333 s, so after 0.1 s the raw
                // factor is about 0.3 before easing. Vector3.Lerp clamps its factor to 0..1.
                var easeTime = time / duration;
                if (easeCurve != null)
                    easeTime = easeCurve.Evaluate(easeTime);
                transform.position = Vector3.Lerp(startPosition, targetPosition, easeTime);
            }
            // SetParent keeps the world position here, so the item stays where the move left it.
            transform.SetParent(context.topBarParent);
        }
    }
}
