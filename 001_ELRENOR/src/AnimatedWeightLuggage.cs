/*
 * Represents one piece of luggage in the weight mini game, which becomes ready to be weighed half
 * a second after it is dropped. It also takes a dragged weight ticket when the pointer enters it
 * while a drag is flagged. The mini game calls InitLuggage first, then SetFinalTicket and
 * SetTicketIsBeingDragged. OnPointerEnter then snaps the ticket onto the stamp, fires the "won"
 * trigger and notifies miniGameWindow.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using UnityEngine;

public class AnimatedWeightLuggage : ELRENORMono, IPointerEnterHandler
{
    [HideInInspector]
    public LuggageWeight.LuggageWeightMiniGame miniGameWindow;

    [NotNull("Missing object reference for property.")]
    public Image stampImage;

    protected Sprite finalSprite;
    protected bool ready;
    protected bool ticketBeingDraged;

    protected WeightTicketDragNDrop ticketDragNDrop;
    protected Animator animator;

    /// <summary>
    /// Caches the Animator used by OnPointerEnter, so it must run before any ticket can land. It
    /// also clears the ready flag, the final sprite, the drag state and the stamp.
    /// </summary>
    public void InitLuggage()
    {
        animator = GetComponent<Animator>();
        ready = false;
        finalSprite = null;
        SetTicketIsBeingDragged(false, null);
        DisplayStamp(false);
    }

    public void DropLuggage()
    {
        StartCoroutine(Dropping());
    }

    /// <summary>
    /// Until this wait ends, ReadyToBeWeighed returns false. Calling DropLuggage again starts a
    /// second coroutine that sets the same flag.
    /// </summary>
    protected IEnumerator Dropping()
    {
        yield return new WaitForSeconds(.5f);
        ready = true;
    }

    public void DisplayStamp(bool display)
    {
        stampImage.enabled = display;
    }

    public void SetFinalTicket(Sprite sprite)
    {
        finalSprite = sprite;
    }

    public void SetTicketIsBeingDragged(bool value, WeightTicketDragNDrop ticketDragNDrop)
    {
        ticketBeingDraged = value;
        this.ticketDragNDrop = ticketDragNDrop;
    }

    public bool ReadyToBeWeighed()
    {
        return ready;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Ignores hovering unless SetTicketIsBeingDragged(true, ticket) was called, so
        // ticketDragNDrop is set whenever the code below runs.
        if (!ticketBeingDraged)
            return;

        ticketDragNDrop.SetDragable(false);

        // The ticket takes the stamp's world position, rotation and size and the final sprite. It
        // is then reparented to this luggage's parent while keeping its world position.
        ticketDragNDrop.transformCached.SetPositionAndRotation(stampImage.transform.position, stampImage.transform.rotation);
        ticketDragNDrop.SetSize(stampImage.GetComponent<RectTransform>().sizeDelta);
        ticketDragNDrop.SetTicketSprite(finalSprite);
        ticketDragNDrop.ApplyTicketSprite();
        ticketDragNDrop.transformCached.SetParent(this.transformCached.parent, true);

        animator.SetTrigger("won");
        // Clears the drag so a later pointer enter cannot place the same ticket twice.
        SetTicketIsBeingDragged(false, null);
        miniGameWindow.OnWeightLuggageReceveidStamp();
    }
}
