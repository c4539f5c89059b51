/*
 * Snaps a ScrollRect's content to preset anchored positions after each drag, and cross-fades two
 * groups of HUD elements by how far the content sits horizontally. The first OnDrag of a gesture
 * records the time and start position. OnEndDrag then either steps one position, for a quick,
 * mid-length swipe, or goes to the nearest position, and Update eases the content to that target.
 * A position marked locked disables the ScrollRect and makes the drag handlers do nothing until
 * LerpToPosition is called again.
 */
#region

using System;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#endregion

public class LevelChapterScroll : ELRENORMono, IBeginDragHandler, IEndDragHandler, IDragHandler
{

    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private RectTransform contentTransform;
    /// <summary>
    /// Index order defines next and previous, and the gap between the first two entries sets the
    /// scale for HUD fading.
    /// </summary>
    [SerializeField] private List<ScrollPositionInfo> contentPositions;
    [SerializeField] private List<CanvasGroup> levelsHudCanvasGroups;
    [SerializeField] private List<CanvasGroup> chaptersHudCanvasGroups;

    [Tooltip("How fast will page lerp")] [SerializeField]
    private float decelerationRate = 10f;
    [Tooltip("Threshold time for fast swipe in seconds")] [SerializeField]
    private float fastSwipeThresholdTime = 0.3f;
    [Tooltip("Threshold time for fast swipe in (unscaled) pixels")] [SerializeField]
    private int fastSwipeThresholdDistance = 100;

    private bool _lerp;
    private bool _dragging;
    private bool _locked;
    private float _timeStamp;

    private Vector2 _startPosition = Vector2.zero;
    private Vector2 _lerpTo = Vector2.zero;
    /// <summary>
    /// Set to the viewport width in Start; drags this long or longer never count as fast swipes.
    /// </summary>
    private int _fastSwipeThresholdMaxLimit;
    private int _currentPositionIndex;
    private Vector2 _contentPositionDifference;

    public int PositionsCount => contentPositions.Count;
    /// <summary>
    /// Invoked at the end of each unlocked drag, before the snap target is chosen.
    /// </summary>
    public Action OnDragged;

    [Serializable]
    public class ScrollPositionInfo
    {
        public Vector2 position;
        public bool locked;
    }

    void Start()
    {
        _fastSwipeThresholdMaxLimit = (int)scrollRect.GetComponent<RectTransform>().rect.width;

        if (contentPositions.Count > 1)
        {
            // With fewer than two positions this stays zero.
            _contentPositionDifference = contentPositions[1].position - contentPositions[0].position;
        }
    }

    void Update()
    {
        if (_lerp)
        {
            // Each frame covers this fraction of the remaining gap: a rate of 10 at 0.02 seconds
            // per frame moves 20%. The cap at 1 keeps a long frame from overshooting.
            float decelerate = Mathf.Min(decelerationRate * Time.deltaTime, 1f);
            contentTransform.anchoredPosition = Vector2.Lerp(contentTransform.anchoredPosition, _lerpTo, decelerate);
            //End lerping if position is very close
            if (Vector2.SqrMagnitude(contentTransform.anchoredPosition - _lerpTo) < 0.25f)
            {
                // A squared distance under 0.25 means the content is within 0.5 units. Snapping
                // exactly and clearing velocity keeps the ScrollRect's inertia from moving it
                // further.
                contentTransform.anchoredPosition = _lerpTo;
                _lerp = false;
                scrollRect.velocity = Vector2.zero;
            }
        }

        ControlVisibility();
    }

    private void ControlVisibility()
    {
        foreach (CanvasGroup group in levelsHudCanvasGroups)
        {
            // With a position gap of 1000, x = 0 gives levels alpha 1 and chapters 0, while x =
            // -250 gives levels 0.5 and chapters 0.75. Levels take input only when |x| < 100, and
            // chapters only when |x| > about 267.
            group.alpha = 1f - (2f * Mathf.Abs(contentTransform.anchoredPosition.x) / Mathf.Abs(_contentPositionDifference.x));
            group.blocksRaycasts = group.alpha > 0.8f;
        }

        foreach (CanvasGroup group in chaptersHudCanvasGroups)
        {
            group.alpha = 3f * Mathf.Abs(contentTransform.anchoredPosition.x) / Mathf.Abs(_contentPositionDifference.x);
            group.blocksRaycasts = group.alpha > 0.8f;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (_locked)
        {
            return;
        }

        _lerp = false;
        // Clearing the flag makes the next OnDrag record a fresh start time and position.
        _dragging = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (_locked)
        {
            return;
        }

        if (OnDragged != null)
        {
            OnDragged();
        }

        // A positive distance means the content moved left, which leads to the next position.
        float dragDistance = _startPosition.x - contentTransform.anchoredPosition.x;
        // With 0.3 seconds, 100 pixels and an 800-wide viewport, a 250-pixel drag in 0.2 seconds
        // steps one position. A 50-pixel drag, or one taking 0.5 seconds, goes to the nearest
        // position instead.
        if (Time.unscaledTime - _timeStamp < fastSwipeThresholdTime &&
            Mathf.Abs(dragDistance) > fastSwipeThresholdDistance &&
            Mathf.Abs(dragDistance) < _fastSwipeThresholdMaxLimit)
        {
            if (dragDistance > 0)
            {
                NextPosition();
            }
            else
            {
                PrevPosition();
            }
        }
        else
        {
            LerpToNearestPosition();
        }
        
        _dragging = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_locked)
        {
            return;
        }

        if (!_dragging)
        {
            _dragging = true;
            _timeStamp = Time.unscaledTime;
            _startPosition = contentTransform.anchoredPosition;
        }    
    }

    public void PrevPosition()
    {
        LerpToPosition(_currentPositionIndex - 1);
    }

    public void NextPosition()
    {
        LerpToPosition(_currentPositionIndex + 1);
    }

    public void LerpToPosition(int positionIndex)
    {
        // Leaving a locked position turns scrolling back on; the new target may lock it again
        // below.
        if (_locked)
        {
            _locked = false;
            scrollRect.enabled = true;
        }

        // Clamping keeps Prev at the first position and Next at the last one in range.
        _currentPositionIndex = Mathf.Clamp(positionIndex, 0, contentPositions.Count - 1);
        _lerpTo = contentPositions[_currentPositionIndex].position;
        _lerp = true;

        if (contentPositions[_currentPositionIndex].locked)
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
            // A strict comparison means ties keep the lower index.
            if (distance < minDistance)
            {
                minDistance = distance;
                nearestIndex = i;
            }
        }
        LerpToPosition(nearestIndex);
    }
}
