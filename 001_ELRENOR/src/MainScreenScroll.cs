/*
 * Snaps a horizontal scroll view between preset content positions and cross-fades two sets of HUD
 * canvas groups by how far the content sits from x = 0. OnDrag records the start time and position
 * once per drag. On release, a short, fast swipe steps one index forward or back, and any other
 * drag settles on the nearest position. LerpToPosition sets the target that Update eases toward,
 * and a position flagged locked turns the scroll rect off until the next LerpToPosition call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ELRENOR;

public class MainScreenScroll : ELRENORMono, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private RectTransform contentTransform;
    [SerializeField] private List<ScrollPositionInfo> contentPositions;
    [SerializeField] private List<CanvasGroup> levelsHudCanvasGroups;
    [SerializeField] private List<CanvasGroup> chaptersHudCanvasGroups;

    [Tooltip("How fast will page lerp")]
    [SerializeField] private float decelerationRate = 10f;
    [Tooltip("Threshold time for fast swipe in seconds")]
    [SerializeField] private float fastSwipeThresholdTime = 0.3f;
    [Tooltip("Threshold time for fast swipe in (unscaled) pixels")]
    [SerializeField] private int fastSwipeThresholdDistance = 100;

    private bool _lerp;
    private Vector2 _startPosition = Vector2.zero;
    private Vector2 _lerpTo = Vector2.zero;
    private bool _dragging;
    private bool _locked;
    private float _timeStamp;
    /// <summary>
    /// Upper limit for a fast swipe, set in Start to the scroll rect's width in pixels; longer
    /// drags snap to the nearest position instead.
    /// </summary>
    private int _fastSwipeThresholdMaxLimit;
    private int _currentPositionIndex;
    private Vector2 _contentPositionDifference;
    public Action OnDragged;

    private void Start()
    {
        _fastSwipeThresholdMaxLimit = (int)scrollRect.GetComponent<RectTransform>().rect.width;
        if (contentPositions.Count > 1)
        {
            // Spacing between the first two positions, which is the distance over which
            // ControlVisibility fades the HUD groups.
            _contentPositionDifference = contentPositions[1].position - contentPositions[0].position;
        }
    }

    private void Update()
    {
        if (_lerp)
        {
            // Moves a fixed fraction of the remaining distance each frame: rate 10 at 60 fps gives
            // t of about 0.17, and Min caps t at 1 on long frames.
            float t = Mathf.Min(decelerationRate * Time.deltaTime, 1);
            contentTransform.anchoredPosition = Vector2.Lerp(contentTransform.anchoredPosition, _lerpTo, t);

            // Easing never lands exactly, so the content snaps once within 0.5 units (squared
            // 0.25), and velocity is cleared so ScrollRect inertia does not carry it further.
            if (Vector2.SqrMagnitude(contentTransform.anchoredPosition - _lerpTo) < 0.25f)
            {
                contentTransform.anchoredPosition = _lerpTo;
                _lerp = false;
                scrollRect.velocity = Vector2.zero;
            }
        }

        ControlVisibility();
    }

    private void ControlVisibility()
    {
        foreach (var levelHudCanvasGroup in levelsHudCanvasGroups)
        {
            // Example: with a spacing of 800, level HUD alpha is 1 at x = 0 and 0 at x = 400, and
            // the group blocks raycasts only above 0.8, which is within 80 units of center.
            levelHudCanvasGroup.alpha = (1.0f - 2.0f * Mathf.Abs(contentTransform.anchoredPosition.x) / Mathf.Abs(_contentPositionDifference.x));
            levelHudCanvasGroup.blocksRaycasts = (levelHudCanvasGroup.alpha > 0.8f);

        }
        foreach (var chapterHudCanvasGroup in chaptersHudCanvasGroups)
        {
            // Chapter HUD alpha rises three times as fast: with a spacing of 800 it passes 0.8,
            // and starts blocking raycasts, beyond about 213 units.
            chapterHudCanvasGroup.alpha = 3.0f * Mathf.Abs(contentTransform.anchoredPosition.x) / Mathf.Abs(_contentPositionDifference.x);
            chapterHudCanvasGroup.blocksRaycasts = (chapterHudCanvasGroup.alpha > 0.8f);

        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (_locked) return;

        _lerp = false;
        // Clearing _dragging makes the next OnDrag restart the swipe timer and the start position.
        _dragging = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (_locked) return;

        if (OnDragged != null)
        {
            OnDragged();
        }

        // Positive when the content moved left, which steps to the next index.
        float difference = _startPosition.x - contentTransform.anchoredPosition.x;

        // If time since startDrag is withing threshold and difference is larger than minimal threshold and less than maximal then...
        if (Time.unscaledTime - _timeStamp < fastSwipeThresholdTime &&
            Mathf.Abs(difference) > fastSwipeThresholdDistance &&
            Mathf.Abs(difference) < _fastSwipeThresholdMaxLimit)
        {
            // We sould lerp to next position
            if (difference > 0)
            {
                LerpToPosition(_currentPositionIndex + 1);
            }
            else
            {
                LerpToPosition(_currentPositionIndex - 1);
            }
        }
        else
        {  // Lerp to nearest if we still on the same position because of not enough difference
            LerpToNearestPosition();
        }

        _dragging = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_locked) return;

        if (!_dragging)
        {
            _dragging = true;
            _timeStamp = Time.unscaledTime;
            _startPosition = contentTransform.anchoredPosition;
        }
    }

    /// <summary>
    /// The index is clamped, so stepping past either end re-targets the first or last position.
    /// Leaving a locked position re-enables the scroll rect first, and landing on a locked one
    /// disables it, after which the drag handlers return early.
    /// </summary>
    public void LerpToPosition(int positionIndex)
    {
        if (_locked)
        {
            _locked = false;
            scrollRect.enabled = true;
        }

        _currentPositionIndex = Mathf.Clamp(positionIndex, 0, contentPositions.Count - 1);

        _lerpTo = contentPositions[_currentPositionIndex].position;
        _lerp = true;

        if(contentPositions[_currentPositionIndex].locked)
        {
            _locked = true;
            scrollRect.enabled = false;
        }
    }

    private void LerpToNearestPosition()
    {
        int nearestIndex = _currentPositionIndex;
        float minDistance = float.MaxValue;
        for (int i = 0; i < contentPositions.Count; i++)
        {
            float distance = Vector2.SqrMagnitude(contentTransform.anchoredPosition - contentPositions[i].position);
            if (distance < minDistance)
            {
                minDistance = distance;
                nearestIndex = i;
            }
        }
        LerpToPosition(nearestIndex);
    }

    [System.Serializable]
    public class ScrollPositionInfo
    {
        public Vector2 position;
        public bool locked;
    }
}
