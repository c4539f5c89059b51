/*
 * A stockless button whose result is a Restock aimed at other item buttons. On enable it forces
 * hasStock off and links the restock back to itself before the base enable, so restock ghosts
 * start from this button and take its colour and duration. The hero may work on it only while some
 * targeted button is active, stocked and below its maximum.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

/// <summary>
/// A ButtonWithResult used to restock its ItemButtons.
/// </summary>
public class RestockButton : ItemButtonWithResult
{
    [Tooltip("The color the moving sprite between the Restocker and the ItemButton should take when moving.")]
    public Color movingSpriteColor;

    [Tooltip("Time it takes for the moving sprite to reach its destination in milliseconds.")]
    public int movingSpriteTransitionDuration = 500;

    public Restock restock;

    public bool BlockHeroRestockStateCall = false;

    public override ServiceResult result
    {
        get { return restock; }
    }

    protected override void OnEnable()
    {
        hasStock = false;
        restock.parentButton = this;
        base.OnEnable();
    }

    public override void OnClicked()
    {
        base.OnClicked();
        GameEventSystem.Events.restockClicked.Invoke(this);
    }

    public override BaseParam[] CreateStateParams()
    {
        var res = new BaseParam[1]
        {
            new HeroRestockStateParam(this)
            {
                timedAnimation = workAnimation,
            }
        };

        return res;
    }

    public override bool CanHeroWorkOnButton(Hero hero)
    {
        return restock.AnyItemNeedsRestocking();
    }

    public override void SanityCheck()
    {
        base.SanityCheck();
        if (restock == null)
        {
            Debug.LogError($"RestockButton {name} has no restock.");
        }
    }

    /// <summary>
    /// Restores the configured quantity right after Execute. ItemButton.OnRestock copies
    /// restock.quantity into a local while handling the event, and that copy carries the one-off
    /// value to the ghost's arrival.
    /// </summary>
    public void DeliveryRestock(int value)
    {
        // Overrides the configured quantity for this restock only.
        var configuredQuantity = restock.quantity;
        restock.quantity = value;
        restock.Execute();
        restock.quantity = configuredQuantity;
    }
}
