/*
 * Opens the tabbed upgrade shop popup through PopupManager and initialises it with null, null and
 * false.
 */
using UnityEngine;

public class SummonShop : MonoBehaviour
{
    public void Summon()
    {
        var shopPopup = ELRENOR.PopupManager.PopWindow<BuyUpgradeTabbedPopup>(ELRENOR.PopupManager.popupList.buyUpgradeTabbedPopup);
        shopPopup.InitShopPopup(null, null,false);
    }
}
