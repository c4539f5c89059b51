/*
 * A carousel item that, each frame, measures its world distance to its scroll's Center marker,
 * stores it in Distance for the scroll's nearest-item search, and scales itself by that distance.
 * Scroll must be assigned before Update runs, which HorizontalScroll.Init does.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollObject : MonoBehaviour, IPointerClickHandler
{
    public int Id;
    public RectTransform RectTransform;
    public ScrollBase Scroll;
    public string FocusSoundId;
    public string TipSoundId;
    public float Distance;
    public bool IgnoreScale;
    public Image IconImage;

    internal float ScrollZoomBig = 1.5f;
    internal float ScrollZoomLitle = 1f;
    internal float ZoomDistance = 50f;
    public Action OnScrollToAction;

    public void OnPointerClick(PointerEventData eventData)
    {

    }

    public void OnScrollTo()
    {
        if (OnScrollToAction != null)
        {
            OnScrollToAction();
        }
    }

    private void Update()
    {
        Distance = Mathf.Abs(Vector2.Distance(RectTransform.position, Scroll.Center.position));

        if (IgnoreScale)
        {
            return;
        }

        var newScale = 0f;
        var scrollZoomBig = ScrollZoomBig;
        var scrollZoomLitle = ScrollZoomLitle;

        // Items named "1" are held at ScrollZoomLitle once past ZoomDistance.
        if (name == "1" && Distance > ZoomDistance)
        {
            newScale = scrollZoomLitle;
            RectTransform.localScale = new Vector2(newScale, newScale);
            return;
        }

        // Linear falloff, floored at 0: with 1.5, 1 and 50, distances 0, 25, 50 and 100 give
        // scales 1.5, 1.25, 1 and 0.5.
        newScale = Mathf.Max(0f, (1f - Distance / ZoomDistance) * (scrollZoomBig - scrollZoomLitle) + scrollZoomLitle);
        RectTransform.localScale = new Vector2(newScale,newScale);
    }

    public void RemoveScrollItem()
    {
        Scroll.ScrollObjects.Remove(this);
        Scroll.ResetItems();
    }
}
