using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every shop upgrade of the game, in one asset the Shop holds. An entry's index in Upgrades keys
/// its saved "Shop_Item_State".
/// </summary>
public class AllShopUpgrades : ScriptableObject
{
    [SerializeField]
    private List<UpgradeInfo> upgrades = new List<UpgradeInfo>();

    public List<UpgradeInfo> Upgrades
    {
        get { return upgrades; }
    }
}
