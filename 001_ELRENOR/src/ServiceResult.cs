/*
 * Defines the results a hero service can produce, each with an Execute step and a maximum mood
 * gain. LootObject and Restock execute by raising the loot or restock event for listeners such as
 * ItemButton. StartGame only holds configuration and logs an error if executed on its own.
 * StartGameWithClient wraps it to set the product and timing on a MiniGame prefab, or to pass
 * customer data to a SimpleGame.
 */
using System;
using System.Collections.Generic;
 
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

/// <summary>
/// Result of a service the Hero provides.
/// </summary>
[Serializable]
public abstract class ServiceResult
{
    public abstract void Execute();

    /// <summary>
    /// Defines the max mood gain of the result.
    /// </summary>
    public abstract int GetMaxMoodGain();
}

/// <summary>
/// A Product obtained from a Compound or a ProductButton, depending on the LootOrigin
/// </summary>
[Serializable]
public class LootObject : ServiceResult
{
    public enum eLootOrigin
    {
        compound,
        productButton
    }

    public  Product      product;
    /// <summary>
    /// ProductButton sets these just before execution to tell listeners where the loot came from.
    /// </summary>
    [HideInInspector] public ItemButton parentButton;
    [HideInInspector] public eLootOrigin origin;

    public LootObject() { }

    public LootObject(Product product)
    {
        this.product = product;
    }

    public override string ToString()
    {
        if (product != null) return "Loot " + product.name;
        return "Loot ";
    }

    public override void Execute()
    {
        GameEventSystem.Events.loot.Invoke(this);
    }

    public override int GetMaxMoodGain()
    {
        return ScriptableObjectSingleton<GameParameters>.Instance.maxMoodGainForBasicService;
    }
}

/// <summary>
/// Loads and starts a Minigame.
/// Minigame may depend on a Product and a current Customer.
/// </summary>
[Serializable]
public class StartGame : ServiceResult 
{
    public ResultGame gamePrefab;

    public override void Execute()
    {
        Debug.LogError("you can't Execute a StartGame on its own. Generate a StartGameWithClient");
    }

    public override int GetMaxMoodGain()
    {
        // Delegates to the prefab, so gamePrefab must be set.
        return gamePrefab.GetMaxMoodGain();
    }

    public override string ToString()
    {
        return "Start game" + gamePrefab.name;
    }
}

public class StartGameWithClient
{
    public StartGame gameToStart;
    public Customer  customer;
    public Product   product;

    /// <summary>
    /// Does nothing without a prefab, or when the prefab is neither a MiniGame nor a SimpleGame. A
    /// MiniGame gets its product and infinite-time flag and raises aboutToOpenMinigame before Run.
    /// </summary>
    public void Execute(bool isTutorial = false, bool infiniteTime = false)
    {
        if (gameToStart.gamePrefab == null)
            return;

        MiniGame miniGame = gameToStart.gamePrefab as MiniGame;
        
        if (miniGame)
        {
            miniGame.Product = product;
            miniGame.InfiniteTime = infiniteTime;
            GameEventSystem.Events.aboutToOpenMinigame.Invoke(miniGame);
            miniGame.Run(customer, false, isTutorial);
        }
        else
        {
            SimpleGame simpleGame = gameToStart.gamePrefab as SimpleGame;

            if (simpleGame)
            {
                simpleGame.Play(new CustomerSimpleGameDataProvider(customer));
            }
        }
    }
}

/// <summary>
/// Used by a RestockButton
/// </summary>
[Serializable]
public class Restock : ServiceResult
{
    public List<ItemButton> itemButtons;
    /// <summary>
    /// Set by RestockButton on enable. ItemButton uses its position as the ghost's starting point.
    /// </summary>
    [HideInInspector]
    public GameButton parentButton;
    public int     quantity;
    public bool    loop;

    public override string ToString()
    {
        return "Restock " + quantity + " to " + itemButtons.Count + " item buttons " + (loop ? "loop" : string.Empty);
    }

    public bool ContainsItem(ItemButton item)
    {
        return itemButtons.Contains(item);
    }

    /// <summary>
    /// Walks the list from the end and returns true at the first button that is active in the
    /// hierarchy, stocked and below its maximum. An empty list gives false.
    /// </summary>
    public bool AnyItemNeedsRestocking()
    {
        int i = itemButtons.Count;
        while (--i >= 0)
        {
            if (itemButtons[i].gameObject.activeInHierarchy && itemButtons[i].hasStock &&
                itemButtons[i].CurrentQuantity < itemButtons[i].maxQuantity)
                return true;
        }

        return false;
    }

    public override void Execute()
    {
        GameEventSystem.Events.restock.Invoke(this);
    }

    public override int GetMaxMoodGain()
    {
        return 0;
    }
}
