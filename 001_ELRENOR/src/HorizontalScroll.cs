/*
 * Drives a horizontal, snapping carousel of ScrollObject items by tweening DragRect's anchored x.
 * Init registers the items, builds pages of VisibleObjectsAmount items and wires the arrow
 * buttons. ResetItems then numbers the items and stores one target x per item in GridXPosition,
 * which ScrollTo looks up by Id. After a drag begins, Update samples the rect's motion and, once
 * it slows, snaps to the item whose Distance to the center marker is smallest. While a ScrollTo
 * tween runs, StartBlock sets _block for ScrollSpeed seconds, so the move methods return without
 * acting.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;

public class HorizontalScroll : ScrollBase
{
    /// <summary>
    /// There is one page for every VisibleObjectsAmount items; PageShiftX is the page's first item
    /// offset minus AditionalPageShift.
    /// </summary>
    public class Page
    {
        public int PageCount;
        public float PageShiftX;
    }

    /// <summary>
    /// Update compares DragRect positions this many seconds apart, and a change under
    /// PositionDifferenceGate counts as stopped. With 0.1 and 50, the snap starts once the grid
    /// moves slower than about 500 units per second.
    /// </summary>
    public float CheckMovePeriod = 0.1f;
    public float PositionDifferenceGate = 50f;

    public float ScrollZoomBig = 1.5f;
    public float ScrollZoomLitle = 1f;
    public float ZoomDistance = 50f;
    public float VisualXShift;
    public float AditionalPageShift = 5f;
    public bool shiftPages = true;

    /// <summary>
    /// Subtracted from the last reachable page in MovePage, and from the last reachable index in
    /// MoveScrollToIndex and MoveScrollToIndexInsta.
    /// </summary>
    public int itemsRightWindowAmount;

    const float GridWidthIncrease = 0f;

    List<Page> pages = new List<Page>();

    internal int currentPage;
    internal int currentIndex;

    public int itemsAmountShift = 2;

    public override int CurrentPage { get { return currentPage; } }

    [FormerlySerializedAs("GridGo")] public GameObject Grid;
    [NonSerialized] public List<float> GridXPosition;
    [NonSerialized] public ScrollObject CenterObject;

    public float ScrollSpeed;
    public bool FocusOnBorder = false;

    public GridLayoutGroup GridLayoutGroup;
    public RectTransform DragRect;

    public Button MoveLeftButton;
    public Button MoveRightButton;

    /// <summary>
    /// Set by OnBeginDrag and cleared by Update once the grid has slowed and snapped.
    /// </summary>
    bool _gridMoving;

    float _checkMoveTimer;
    /// <summary>
    /// Width of one grid step, cell width plus horizontal spacing, set in Init.
    /// </summary>
    float _cellSize;
    float _gridPrevPositionX;
    /// <summary>
    /// True for ScrollSpeed seconds after each ScrollTo; the move methods and ScrollTo return early
    /// while it is set.
    /// </summary>
    bool _block;
    bool _routeToParent;

    public override void Init(List<ScrollObject> scrollObjects = null)
    {
        // The existing list is cleared first, so Init with a null argument leaves the scroll
        // empty, and a second Init replaces the items rather than appending.
        ScrollObjects.Clear();
        pages.Clear();
        if (scrollObjects != null)
        {
            ScrollObjects.AddRange(scrollObjects);
        }

        for (int i = 0; i < ScrollObjects.Count; i++)
        {
            var scrollObject = ScrollObjects[i];
            scrollObject.Scroll = this;
            scrollObject.ScrollZoomBig = ScrollZoomBig;
            scrollObject.ScrollZoomLitle = ScrollZoomLitle;
            scrollObject.ZoomDistance = ZoomDistance;
        }

        _cellSize = GridLayoutGroup.cellSize.x + GridLayoutGroup.spacing.x;

        var pageCount = 0;
        for (int i = 0; i < ScrollObjects.Count; i++)
        {
            // Example: cell 100, spacing 10, VisibleObjectsAmount 3, AditionalPageShift 5 and 7
            // items give pages at i = 0, 3 and 6, with PageShiftX -5, 325 and 655.
            if (i % VisibleObjectsAmount == 0)
            {
                pages.Add(new Page() { PageCount = pageCount, PageShiftX = i * _cellSize - AditionalPageShift });
                pageCount++;
            }
        }

        // Old listeners are removed first so repeated Init calls do not stack several handlers on
        // one button.
        if (MoveRightButton != null)
            MoveRightButton.onClick.RemoveAllListeners();
        if (MoveLeftButton != null)
            MoveLeftButton.onClick.RemoveAllListeners();

        if (shiftPages)
        {
            if (MoveRightButton != null)
            {
                MoveRightButton.onClick.AddListener(() => MovePage(true));
            }

            if (MoveLeftButton != null)
            {
                MoveLeftButton.onClick.AddListener(() => MovePage(false));
            }
        }
        else
        {
            if (MoveRightButton != null)
            {
                MoveRightButton.onClick.AddListener(() => MoveScroll(true, itemsAmountShift));
            }

            if (MoveLeftButton != null)
            {
                MoveLeftButton.onClick.AddListener(() => MoveScroll(false, itemsAmountShift));
            }
        }

        // Assigns each item's Id and target x, and moves DragRect back to x 0.
        ResetItems();

        // With two or more items, the second item (index 1) starts as CenterObject. CheckCloser is
        // only called when there is at least one item, since it reads ScrollObjects[0].
        if (ScrollObjects.Count == 0)
            CenterObject = null;
        else if (ScrollObjects.Count == 1)

            CenterObject = ScrollObjects[0];
        else
            CenterObject = ScrollObjects[Math.Min(ScrollObjects.Count, 1)];

        if (ScrollObjects.Count > 0)
            CheckCloser();
        ScrollRect.horizontalNormalizedPosition = 0;
    }

    void Update()
    {
        if (!_gridMoving)
        {
            return;
        }
        // Sampling happens at most once per CheckMovePeriod; between samples only the timer
        // advances.
        if (_checkMoveTimer > CheckMovePeriod)
        {
            var pos = Mathf.Abs(_gridPrevPositionX - DragRect.localPosition.x);
            _gridPrevPositionX = DragRect.localPosition.x;
            if (pos < PositionDifferenceGate)
            {
                // Snaps to the item nearest the center marker and stops sampling until the next
                // drag.
                var co = CheckCloser();
                ScrollTo(co, VisualXShift);
                _gridMoving = false;
            }
            _checkMoveTimer = 0;
        }
        _checkMoveTimer += Time.deltaTime;
    }

    /// <summary>
    /// Makes currentPage the last page whose PageShiftX lies below the current offset (the negated
    /// DragRect x), and refreshes CenterObject.
    /// </summary>
    void CheckPage()
    {
        if (pages.Count <= 0)
        {
            return;
        }

        var page = pages[0];
        foreach (var item in pages)
        {
            if (item.PageShiftX >= DragRect.localPosition.x * -1)
                break;

            page = item;
        }

        CenterObject = CheckCloser();
        currentPage = page.PageCount;
    }

    public void MovePage(bool right)
    {
        // The last reachable page index is pages.Count - itemsRightWindowAmount - 1; moving left
        // stops at page 0.
        if (right && currentPage + 1 >= (pages.Count - itemsRightWindowAmount))
            return;

        if (!right && currentPage - 1 < 0)
            return;

        int shift = right ? 1 : -1;
        // The target is the negated page start plus one unit. With the example pages, moving to
        // page 1 tweens to -(325 + 5 + 1) = -331.
        var val = (pages[currentPage + shift].PageShiftX + AditionalPageShift + 1) * -1;

        Action<float> onUpdate = f => { DragRect.anchoredPosition = new Vector2(f, 0) ; };
        LeanTween.value(Grid, onUpdate, DragRect.anchoredPosition.x, val, ScrollSpeed).setEase(LeanTweenType.easeInOutQuad);
        // currentPage changes as soon as the tween starts; MovePage does not consult _block.
        currentPage += shift;
    }

    public void MoveScroll(bool right)
    {
        if (_block)
        {
            return;
        }

        var currentIndex = ScrollObjects.IndexOf(CenterObject);
        // Count + 1 marks "no neighbour": at either end nextIndex keeps it and no scroll happens.
        var nextIndex = ScrollObjects.Count + 1; // to check error



        if (right)
        {
            if (currentIndex < ScrollObjects.Count - 1)
            {
                nextIndex = currentIndex + 1;
            }
        }
        else
        {
            if (currentIndex > 0)
            {
                nextIndex = currentIndex - 1;
            }
        }

        if (nextIndex != ScrollObjects.Count + 1)
        {
            ScrollTo(ScrollObjects[nextIndex]);
        }
    }

    public void MoveScroll(bool right, int amount)
    {
        if (_block)
        {
            return;
        }

        var currentIndex = ScrollObjects.IndexOf(CenterObject);
        var nextIndex = ScrollObjects.Count + 1; // to check error


        if (right)
        {
            // Clamped to the ends: with 7 items, from index 5 with amount 2, right goes to 6 and
            // left goes to 3.
            nextIndex = Math.Min(currentIndex + amount, ScrollObjects.Count - 1);
        }
        else
        {
            nextIndex = Math.Max(currentIndex - amount, 0);
        }


        ScrollTo(ScrollObjects[nextIndex]);
    }

    /// <summary>
    /// Focus scroll to index, all numbers allowed
    /// </summary>
    public override void MoveScrollToIndex(int index)
    {
        if (_block)
        {
            return;
        }

        // The index is an item's; the page is the one that holds it.
        var correctIndex = Mathf.Clamp(index, 0, ScrollObjects.Count - 1 - itemsRightWindowAmount);
        if (correctIndex != ScrollObjects.Count + 1)
        {
            ScrollTo(ScrollObjects[correctIndex]);
        }

        // Example: index 7 with VisibleObjectsAmount 3 gives page 2 by integer division.
        currentPage = correctIndex / VisibleObjectsAmount;
    }

    public void MoveScrollToIndexInsta(int index)
    {
        if (_block)
        {
            return;
        }

        var correctIndex = Mathf.Clamp(index, 0, ScrollObjects.Count - 1 - itemsRightWindowAmount);
        if (correctIndex != ScrollObjects.Count + 1)
        {
            var time = ScrollSpeed;
            // ScrollSpeed is zeroed only around ScrollTo, so both the tween and the StartBlock
            // wait use zero duration; the old speed is then restored.
            ScrollSpeed = 0f;
            ScrollTo(ScrollObjects[correctIndex]);
            ScrollSpeed = time;
        }

        currentPage = correctIndex / VisibleObjectsAmount;
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        // Only flags the drag, so Update starts sampling motion and snapping.
        _gridMoving = true;
    }

    public override void ResetItems()
    {
        GridXPosition = new List<float>();

        float x = 0;

        // Target x per item, with a step of 110, is normally 0, -110, -220 and so on. With
        // FocusOnBorder, items 0 and 1 both get 0 and the last item reuses the previous value, so
        // 5 items give 0, 0, -110, -220, -220.
        for (var i = 0; i < ScrollObjects.Count; i++)
        {
            // Id doubles as the index into GridXPosition, so it must be refreshed whenever the
            // list changes.
            ScrollObjects[i].Id = i;

            if (FocusOnBorder)
            {
                if (i < 2)
                {
                    GridXPosition.Add(-x);
                    continue;
                }
                else if (i == ScrollObjects.Count - 1)
                {
                    GridXPosition.Add(-x);
                    continue;
                }
            }
            else
            {
                if (i < 1)
                {
                    GridXPosition.Add(-x);
                    continue;
                }
            }

            x += _cellSize;
            GridXPosition.Add(-x);
        }

        // DragRect is resized to hold every cell and moved back to x 0.
        DragRect.sizeDelta = new Vector2((GridLayoutGroup.cellSize.x + GridLayoutGroup.spacing.x) * ScrollObjects.Count, DragRect.sizeDelta.y);
        DragRect.anchoredPosition = Vector2.zero;
    }

    public override void DeleteAll()
    {
        for (var i = ScrollObjects.Count - 1; i >= 0; i--)
        {
            var o = ScrollObjects[i];
            Destroy(o.gameObject);
        }

        ScrollObjects.Clear();
        pages.Clear();
    }

    public void ScrollTo(ScrollObject scrollObject, float shiftX = 0)
    {
        // CenterObject is updated even when the move is blocked or no positions exist.
        CenterObject = scrollObject;

        if (_block)
        {
            return;
        }

        if (GridXPosition == null || GridXPosition.Count < 1)
        {
            return;
        }

        StartCoroutine(StartBlock());
        // Relies on Id matching the item's index from the last ResetItems.
        var x = GridXPosition[scrollObject.Id];
        x += VisualXShift;

        Action<float> onUpdate = f => { DragRect.anchoredPosition = new Vector2(f, 0); };
        LeanTween.value(Grid, onUpdate, DragRect.anchoredPosition.x, x, ScrollSpeed).setEase(LeanTweenType.easeInOutQuad);

        // The item's callback fires when the tween starts, not when it finishes.
        scrollObject.OnScrollTo();
    }

    IEnumerator StartBlock()
    {
        _block = true;
        yield return new WaitForSeconds(ScrollSpeed);
        _block = false;
    }

    public void SetInterructableSwipeButtons(bool enable)
    {
        MoveLeftButton.interactable = enable;
        MoveRightButton.interactable = enable;
    }

    public ScrollObject CheckCloser()
    {
        ScrollObject resObj = null;
        // Seeding with the first item's Distance plus one guarantees an item is chosen, and ties
        // keep the earliest one; the list must not be empty.
        var distance = ScrollObjects[0].Distance + 1;
        foreach (var scrollObject in ScrollObjects)
        {
            if (scrollObject.Distance < distance)
            {
                distance = scrollObject.Distance;
                resObj = scrollObject;
            }
        }

        return resObj;
    }
}
