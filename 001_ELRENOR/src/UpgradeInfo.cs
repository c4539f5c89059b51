/*
 * Asset describing an upgradeable shop item as an ordered list of ShopUpgrade levels. Level is the
 * index of the next level, so Level equal to the count means maxed, and GetUpgrade clamps to the
 * last entry. Unlocked is true when the cheat flag is set, when no balancing levels are listed, or
 * when any listed level has a result in ScoreSystem. The "just upgraded" and "reached" flags are
 * kept in PlayerData under a prefix plus the asset name, so assets with the same name share them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeInfo : ScriptableObject
{
    public const string JustUpgradedKey = "just_upgraded_";
    public const string ReachedKey = "item_reached_";
    /// <summary>
    /// Static, so it is shared by every UpgradeInfo; the cheat sets it and nothing here resets it.
    /// </summary>
    public static bool forceUnlockAll = false;

    public string Id;
    public List<ShopUpgrade> ShopUpgrades;
    public string LocationUpgradeId;
    public int Level;
    public bool TutorialUpgrade;
    public List<LevelBalancing> UnlockAfterBalancings;
    public bool FreeUpgrade;
    public bool IsUnlocked = false;

    internal int FreeUpgradeLevel = -1;

    public bool IsMaxed()
    {
        // E.g. with 3 upgrade levels, Level 3 or more counts as maxed.
        return Level >= ShopUpgrades.Count;
    }

    public int UnlockAfterLevelNumber
    {
        get
        {
            if (UnlockAfterBalancings == null || UnlockAfterBalancings.Count == 0)
            {
                return 0;
            }
                
            // Only the first listed balancing level is reported, while Unlocked accepts any of
            // them.
            return UnlockAfterBalancings[0].levelNumber;
        }
    }

    public ShopUpgrade GetUpgrade()
    {
        // With an empty list the index becomes -1 and the access throws.
        if (Level >= ShopUpgrades.Count)
        {
            return ShopUpgrades[ShopUpgrades.Count-1];
        }
            
        return ShopUpgrades[Level];
    }

    public Sprite GetLastItemSpriteBefore()
    {
        // LastOrDefault yields null for an empty list, so both sprite getters return null then.
        ShopUpgrade shopUpgrade = ShopUpgrades.LastOrDefault();
        return shopUpgrade != null ? shopUpgrade.popupPreviewBefore : null;
    }

    public Sprite GetLastItemSpriteAfter()
    {
        ShopUpgrade shopUpgrade = ShopUpgrades.LastOrDefault();
        return shopUpgrade != null ? shopUpgrade.popupPreviewAfter : null;
    }

    public bool IsCurrentLevelFreeUpgrade()
    {
        // Returns the asset-wide FreeUpgrade flag whatever the current Level.
        return FreeUpgrade;
    }

    internal bool IsJustUpgraded()
    {
        string key = string.Format("{0}{1}", JustUpgradedKey, name);
        return PlayerData.LoadInt(key, 0) > 0;
    }

    internal void SetJustUpgraded(bool justUpgraded)
    {
        string key = string.Format("{0}{1}", JustUpgradedKey, name);
        PlayerData.SaveInt(key, justUpgraded ? 1 : 0);
    }

    internal bool IsReached()
    {
        string key = string.Format("{0}{1}", ReachedKey, name);
        var reached = PlayerData.LoadInt(key, 0);
        return reached > 0;
    }

    /// <summary>
    /// Sets the flag read by IsReached; nothing in this class clears it.
    /// </summary>
    internal void ReachFreeUpgrade()
    {
        string key = string.Format("{0}{1}", ReachedKey, name);
        PlayerData.SaveInt(key, 1);
    }

    public bool Unlocked()
    {
        if(forceUnlockAll)
        {
            return true;
        }

        // No listed balancing levels, whether null or empty, means the item is always unlocked.
        if (UnlockAfterBalancings == null)
        {
            return true;
        }

        if (UnlockAfterBalancings.Count < 1)
        {
            return true;
        }

        foreach (var unlockAfterBalancing in UnlockAfterBalancings)
        {
            // done at least one unlocking level:
            if (ScoreSystem.GetLevelResult(unlockAfterBalancing) != null)
            {
                return true;
            }
        }

        return false;
    }

    public Bonus GetFirstUpgradeBonus()
    {
        // Needs at least one upgrade level with at least one bonus; otherwise the indexer throws.
        ShopUpgrade shopUpgrade = ShopUpgrades[0];
        Bonus bonus = shopUpgrade.bonuses[0];
        return bonus;
    }

    [CheatFunction(CheatCategory.Global, true)]
    public static void UnlockAllShopUpgrades()
    {
        forceUnlockAll = true;
    }
}
