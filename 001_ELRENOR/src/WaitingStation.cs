/*
 * A station used as a waiting seat: it cannot host simple games, the hero cannot use it, and it
 * does nothing on click sounds or error blinks. Pointer enter and exit are passed on to the seated
 * occupant, if there is one, so hovering the seat acts like hovering the customer.
 */
using UnityEngine;

public class WaitingStation : Station
{
    public bool DeleteCharacterOnEndOfService;

    #region Abstract_Methods_Implementation
    protected override bool CanHostSimpleGames()
    {
        return false;
    }

    public override bool AccessibleByHero()
    {
        return false;
    }
    #endregion

    #region Interaction_Methods

    public override void OnPointerEnter()
    {
        if (IsOccupied())
        {
            occupant.OnPointerEnter();
        }
    }

    public override void OnPointerExit()
    {
        if (IsOccupied())
        {
            occupant.OnPointerExit();
        }
    }

    public override void ErrorBlink()
    {
        // Do nothing
    }

    protected override void OnClickedSFX()
    {
        // we don't want to play any click SFX here
        return;
    }

    public override string treatmentIcon()
    {
        return "sit";
    }
    #endregion
}
