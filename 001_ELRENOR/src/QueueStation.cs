/*
 * A station where customers wait their turn. The hero cannot work at it, it hosts no simple games,
 * it makes no error blink or click sound, and pointer events go straight to any occupant without
 * highlighting the station.
 */
using UnityEngine;

public class QueueStation : Station
{
    public bool ShowBaloon;
    public bool DeleteCharacterOnEndOfService;

    protected override bool CanHostSimpleGames()
    {
        return false;
    }

    public override bool AccessibleByHero()
    {
        return false;
    }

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
    }

    protected override void OnClickedSFX()
    {
    }

    public override string treatmentIcon()
    {
        return "sit";
    }
}
