/*
 * Detail popup for one shop upgrade. Init fills in the preview, title, description, price panel
 * and bonus rows from the ShopUpgrade for the upgrade's current level, previews stat bar changes
 * and wires the three buttons. Upgrade checks whether the player can pay, buys through Shop unless
 * it is a tutorial upgrade, refreshes the tabbed popup and then calls Back. Back either commits or
 * reverts the stat previews, depending on whether a purchase happened, then removes the button
 * listeners, clears the blur and closes. Init must run before Upgrade or Back, because both use
 * the fields it sets.
 */
using DG.Tweening;
using ELRENOR;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopBuyPopup : PopupBaseWindow
{
    [SerializeField] GameObject commonPanel;
    [SerializeField] GameObject maxedPanel;
    [SerializeField] Image itemImage;
    [SerializeField] TextMeshProUGUI description;
    [SerializeField] TextMeshProUGUI title;
    [SerializeField] TextMeshProUGUI costGold;
    [SerializeField] TextMeshProUGUI costDiamonds;
    [SerializeField] Button backButton;
    [SerializeField] Button closeButton;
    [SerializeField] Button upgradeButton;
    [SerializeField] GameObject pricePanel;
    [SerializeField] List<Bonus> bonuses;
    [SerializeField] UITutorialBalloon upgradeBalloon;
    [SerializeField] GameObject buyParticleVFX;
    [SerializeField] GameObject diamondPricePanel;

    /// <summary>
    /// ShopUpgrade for the upgrade's current level, or the last level when the upgrade is maxed
    /// (see UpgradeInfo.GetUpgrade).
    /// </summary>
    ShopUpgrade popupInfo;
    UpgradeInfo upgrade;
    BuyUpgradeTabbedPopup tabbedPopup;
    List<ShopStat> shopStats;
    /// <summary>
    /// Set only once a purchase passes the funds checks; Back uses it to choose between applying
    /// and resetting the stat previews.
    /// </summary>
    bool upgraded;

    /// <summary>
    /// Holds the same UpgradeInfo as upgrade; SetBonuses reads it to skip stat previews for a maxed
    /// upgrade.
    /// </summary>
    UpgradeInfo upgradeInfo;

    public override void Close()
    {
        base.Close();

        // Raised after base.Close, so listeners run once the popup has closed.
        GameEventSystem.Events.shopBuyPopupClosed.Invoke();
    }

    public void Init(UpgradeInfo info, BuyUpgradeTabbedPopup popup, List<ShopStat> stats)
    {
        upgradeInfo = info;

        // A tutorial upgrade that is not maxed disables both back and close, so neither can
        // dismiss the popup.
        if(info.TutorialUpgrade && !info.IsMaxed())
        {
            backButton.interactable = false;
            closeButton.interactable = false;
        }

        upgrade = info;
        popupInfo = info.GetUpgrade();
        tabbedPopup = popup;
        shopStats = stats;

        // Listeners are added on every Init and removed only in Back, so each Init must be
        // followed by a Back or the handlers stack up.
        backButton.onClick.AddListener(Back);
        closeButton.onClick.AddListener(Back);
        upgradeButton.onClick.AddListener(Upgrade);

        if (info.IsMaxed())
        {
            commonPanel.SetActive(false);
            maxedPanel.SetActive(true);
            upgradeButton.gameObject.SetActive(false);
        }

        // Prefers the "after" composition over the "before" one; a composition prefab replaces the
        // plain sprite, centred and at unit scale inside the image rect.
        var composite = popupInfo.shopPreviewCompositionAfter ? popupInfo.shopPreviewCompositionAfter : popupInfo.shopPreviewCompositionBefore;
        if (composite != null)
        {
            var ui = Instantiate(composite, itemImage.rectTransform);
            ui.anchoredPosition = Vector2.zero;
            ui.localScale = Vector3.one;
            itemImage.enabled = false;
        }
        else
        {
            itemImage.sprite = popupInfo.popupPreviewAfter != null ? popupInfo.popupPreviewAfter : popupInfo.popupPreviewBefore;
        }
        this.description.text = popupInfo.DescLocalized;
        this.title.text = popupInfo.TitleLocalized;

        int pop = 0;
        // Reads a flag stored under the tier popup's key plus this upgrade's asset name,
        // defaulting to 0; any positive value hides the price below.
        pop = PlayerData.LoadInt(TierPopup.SmcUpgradePrefsKey + popupInfo.name, pop);

        // we are not showing any price when it's the already unlocked parent which was shown
        // or if its a free upgrade
        if (pop > 0 || info.FreeUpgrade || info.IsMaxed())
        {
            pricePanel.SetActive(false);
        }
        else if (popupInfo.diamondPrice > 0)
        {
            pricePanel.SetActive(false);
            diamondPricePanel.SetActive(true);
            costDiamonds.text = popupInfo.diamondPrice.ToString();
        }
        else
        {
            pricePanel.SetActive(true);
            diamondPricePanel.SetActive(false);
            costGold.text = popupInfo.price.ToString();
        }

        SetBonuses();

        if (Shop.Instance.ShowingMapTutorial)
        {
            upgradeBalloon.Init();
        }
    }

    private void SetBonuses()
    {
        // UI rows and upgrade bonuses are paired by index. Extra rows are hidden and bonuses
        // beyond the row count are not shown.
        for (int i = 0; i < bonuses.Count; ++i)
        {
            if (i >= popupInfo.bonuses.Count)
            {
                bonuses[i].Go.SetActive(false);
            }
            else
            {
                var bonus = popupInfo.bonuses[i];
                bonuses[i].From.text = bonus.From;
                bonuses[i].To.text = bonus.To;
                bonuses[i].Name.text = bonus.LocalizedName;
                bonuses[i].Icon.sprite = bonus.bonusIconBig;

                bonuses[i].Go.SetActive(true);

                // Stat i is previewed with bonus i, again by index, and only while the upgrade is
                // not maxed.
                if (shopStats != null && i < shopStats.Count && !upgradeInfo.IsMaxed())
                {
                    SetShopStatPreview(shopStats[i], bonus);
                }
            }
        }
    }

    private void SetShopStatPreview(ShopStat shopStat, global::Bonus bonus)
    {
        // Scales the stat's current fill by the bonus factor. The stat row is then moved to the
        // first sibling position and the stats container's y is reset to 0.
        shopStat.SetFillPreviewMaxedForOne(bonus.IncreaseVal);
        shopStat.transform.SetAsFirstSibling();
        tabbedPopup.shopStatsParent.localPosition = new Vector2(tabbedPopup.shopStatsParent.localPosition.x, 0);
    }

    private void ResetStats()
    {
        foreach (var shopStat in shopStats)
        {
            shopStat.ResetFillPreview();
        }
    }

    private void ApplyStats()
    {
        foreach (var shopStat in shopStats)
        {
            shopStat.ApplyFillPreview();
        }
    }

    void Upgrade()
    {
        if (popupInfo.diamondPrice > 0)
        {
            // The purchase is refused only when the player can't pay and the upgrade is not free;
            // free upgrades pass whatever the funds.
            if (!Shop.Instance.CanBuyForDiamonds(popupInfo.diamondPrice) && !upgrade.IsCurrentLevelFreeUpgrade())
            {
                string msg = Localization.Localize("shop_noDiamonds");
                var lockedDialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup, false, false, "Shop");
                lockedDialog.Init(i => { lockedDialog.Close(); }, string.Empty, msg, new string[] { Localization.Localize("game_ok") });
                return;
            }
        }
        else if (!Shop.Instance.CanBuyItem(popupInfo.price) && !upgrade.IsCurrentLevelFreeUpgrade())
        {
            string msg = Localization.Localize("shop_noGold");
            var lockedDialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup, false, false, "Shop");
            lockedDialog.Init(i => { lockedDialog.Close(); }, string.Empty, msg, new string[] { Localization.Localize("game_ok") });
            return;
        }

        // Set before buying, so the Back call below applies the previews rather than resetting
        // them.
        upgraded = true;

        if (upgrade.IsCurrentLevelFreeUpgrade())
        {
            Shop.JustUnlockedUpgradeForBuyable = upgrade;
        }

        // Tutorial upgrades skip Shop.BuyItem but still refresh the tabbed popup and close.
        if (!upgrade.TutorialUpgrade)
        {
            Shop.Instance.BuyItem(upgrade);
        }

        tabbedPopup.UpdateItemsInfo(upgrade);
        // The popup closes before the particle effect is popped at the origin.
        Back();

        // pop an effect
        if (VFXManager.Instance != null)
        {
            VFXManager.Instance.PopParticleVFX(buyParticleVFX, Vector2.zero);
        }
    }

    public void Back()
    {
        if (Shop.Instance.ShowingMapTutorial)
        {
            upgradeBalloon.Close();
        }

        if (upgraded)
        {
            ApplyStats();
        }
        else
        {
            ResetStats();
        }

        backButton.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();
        upgradeButton.onClick.RemoveAllListeners();
        tabbedPopup.SetBlurActive(false);
        Close();
    }

    /// <summary>
    /// References for one bonus row in the popup; SetBonuses fills them in or hides the row.
    /// </summary>
    [Serializable] public class Bonus
    {
        public GameObject Go;
        public Image Icon;
        public TextMeshProUGUI From;
        public TextMeshProUGUI To;
        public TextMeshProUGUI Name;
    }
}
