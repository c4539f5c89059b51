using System;
using UnityEngine;

namespace CloseTheBeltMinigame
{
    /// <summary>
    /// The belt of the mini-game: the buckle is dragged onto its lock, then the strip is pulled until
    /// the belt is tight. Each step calls back once, and only its own part can be dragged meanwhile.
    /// </summary>
    public class Belt : MonoBehaviour
    {
        [SerializeField] private Buckle buckle;
        [SerializeField] private BeltStrip strip;
        [SerializeField] private Transform buckleLock;
        [SerializeField] private float lockDistance = 0.5f;

        private Vector3 buckleStartPosition;
        private Action onBuckleLocked;
        private Action onTightened;

        public void Init(Vector3 startPosition)
        {
            buckleStartPosition = startPosition;
            buckle.enabled = false;
            strip.enabled = false;
        }

        public void StartMovingBuckle(Action lockedCallback)
        {
            onBuckleLocked = lockedCallback;
            buckle.enabled = true;
        }

        /// <summary>
        /// False puts the buckle back at its start position. True reports a drag: the buckle locks once
        /// it is within lockDistance of the lock.
        /// </summary>
        public void MoveBuckle(bool moved)
        {
            if (!moved)
            {
                buckle.transform.position = buckleStartPosition;
                return;
            }
            if (onBuckleLocked == null || Vector3.Distance(buckle.transform.position, buckleLock.position) > lockDistance)
            {
                return;
            }
            buckle.transform.position = buckleLock.position;
            buckle.enabled = false;
            Action locked = onBuckleLocked;
            onBuckleLocked = null;
            locked();
        }

        public void StartTighten(Action tightenedCallback)
        {
            onTightened = tightenedCallback;
            strip.enabled = true;
        }

        /// <summary>
        /// ratio runs from 0 to 1 as the strip is pulled; the belt is tight at 1.
        /// </summary>
        public void Tighten(float ratio)
        {
            if (onTightened == null || ratio < 1f)
            {
                return;
            }
            strip.enabled = false;
            Action tightened = onTightened;
            onTightened = null;
            tightened();
        }
    }
}
