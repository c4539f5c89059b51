using ELRENOR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Weight ticket the player drags onto the weighed luggage. While dragged it lets pointer events
/// through, so the luggage sees the pointer enter and stamps it; dropped anywhere else it goes back
/// to its place.
/// </summary>
public class WeightTicketDragNDrop : ELRENORMono, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private Image ticketImage;
    [SerializeField]
    private AnimatedWeightLuggage luggage;

    private Sprite ticketSprite;
    private bool dragable;
    private bool dragging;
    private Vector3 startPosition;

    public void SetDragable(bool value)
    {
        dragable = value;
        if (!dragable)
        {
            dragging = false;
            ticketImage.raycastTarget = true;
        }
    }

    public void SetSize(Vector2 size)
    {
        ((RectTransform)transformCached).sizeDelta = size;
    }

    public void SetTicketSprite(Sprite sprite)
    {
        ticketSprite = sprite;
    }

    public void ApplyTicketSprite()
    {
        if (ticketSprite)
        {
            ticketImage.sprite = ticketSprite;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // The luggage takes a ticket only once it lies on the scale.
        if (!dragable || !luggage.ReadyToBeWeighed())
        {
            return;
        }
        dragging = true;
        startPosition = transformCached.position;
        ticketImage.raycastTarget = false;
        luggage.SetTicketIsBeingDragged(true, this);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (dragging)
        {
            transformCached.position = new Vector3(eventData.position.x, eventData.position.y, startPosition.z);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!dragging)
        {
            return;
        }
        dragging = false;
        ticketImage.raycastTarget = true;
        transformCached.position = startPosition;
        luggage.SetTicketIsBeingDragged(false, null);
    }
}
