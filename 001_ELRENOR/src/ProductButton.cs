/*
 * Defines the Product asset, which only carries its sprite, and ProductButton, a stock from which
 * the hero picks a product. A click raises productClicked and, when the stock is available,
 * reserves an inventory slot for the product. When work finishes on this button, the loot gets its
 * origin and is executed, one unit is consumed, and productButtonConsumed is raised.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

/// <summary>
/// A ScriptableObject which represents a Product.
/// </summary>
public class Product : ScriptableObject
{
    [Tooltip("Represents the Product in the tray and the balloons.")]
    public Sprite sprite;
}

/// <summary>
/// A ButtonWithResult used as a kitchen stock to pick Product.
/// </summary>
public class ProductButton : ItemButtonWithResult
{
    public LootObject loot;

    public override ServiceResult result
    {
        get { return loot; }
    }

    public override void OnClicked()
    {
        base.OnClicked();
        GameEventSystem.Events.productClicked.Invoke(this);
        if (!IsAvailable())
        {
            return;
        }

        Hero.Instance.Inventory.ReserveSlot(new Inventory.ProductReservation(loot.product));
    }

    public override BaseParam[] CreateStateParams()
    {
        var res = new BaseParam[1]
        {
            new WorkStateParam<ProductButton>(this)
            {
                timedAnimation = workAnimation
            }
        };

        return res;
    }

    protected override void OnWorkFinished(GameButton theItemButton)
    {
        // The workFinished event is shared by all buttons, so only the button passed in reacts.
        if (theItemButton == this)
        {
            if (result == null)
            {
                Debug.LogWarning($"{theItemButton} received a finish work event but has no Service to execute");
            }
            else if (IsAvailable())
            {
                SFXSingletonPlayer.StaticPlay(onWorkFinishedSFX, ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
                loot.parentButton = this;
                loot.origin       = LootObject.eLootOrigin.productButton;

                loot.Execute();
                ConsumeItem();
                GameEventSystem.Events.productButtonConsumed.Invoke(this);
            }
        }
    }

    /// <summary>
    /// A loot with no product has nothing to carry, so work is always allowed. Otherwise the stock
    /// must be available, and an existing reservation allows work; without one, a full inventory
    /// raises inventoryFull and blocks it.
    /// </summary>
    public override bool CanHeroWorkOnButton(Hero hero)
    {
        if (loot.product == null)
        {
            return true;
        }

        if (!IsAvailable())
        {
            return false;
        }

        //Only one product in "hands" at the time. Must consume it first.
        //Or reserve a slot in the Inventory.
        if (hero.Inventory.ContainsReservationFor(loot.product))
        {
            return true;
        }

        bool isInventoryFull = hero.Inventory.IsFull();

        if (isInventoryFull)
            GameEventSystem.Events.inventoryFull.Invoke(loot.product);

        return !isInventoryFull;
    }

    public override void SanityCheck()
    {
        base.SanityCheck();
        if (loot == null)
        {
            Debug.LogError($"ProductButton {name} has no loot");
        }
    }
}
