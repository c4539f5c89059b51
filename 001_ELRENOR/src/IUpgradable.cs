using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Something the Shop finds in the level and upgrades: a GameButton or a BuyableObject.
/// CurrentUpgradeLevel indexes AvailableUpgrades for the next upgrade to buy.
/// </summary>
public interface IUpgradable
{
    List<ShopUpgrade> AvailableUpgrades { get; set; }
    int CurrentUpgradeLevel { get; set; }
    Vector2 ShopPriceTagPosition { get; set; }
    Vector2 ShopOutlinePosition { get; set; }

    GameObject GetGameObject();
    string GetIdentifier();
    string GetShopId();
    bool IsAvailableForGameplay();
    bool FullyUpgraded();
    void ApplyUpgradeLevel(int upgrade);
    void DisplayUpgradable(bool display = true);
    void SetJustUpgraded(bool upgraded);
}
