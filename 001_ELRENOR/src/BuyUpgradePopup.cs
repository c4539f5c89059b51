/*
 * Shows a confirmation popup for buying the next upgrade offered by a shop button, and carries out
 * the purchase. SetShopButton must run before the buy button is pressed: it stores the button and
 * fills the texts, images and button look from the upgrade at the current level. Pressing buy
 * hands the purchase to the stored shop button and then closes the popup. While enabled, the popup
 * also closes whenever the shoppingFinished event fires.
 */
using UnityEngine.UI;
using ELRENOR;
using UnityEngine;
using TMPro;
using DG.Tweening;

public class BuyUpgradePopup : PopupBaseWindow
{
    [Header("Buy Upgrade Popup")]
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private TextMeshProUGUI description;
    [SerializeField] private TextMeshProUGUI price;
    [SerializeField] private TextMeshProUGUI bonusValueText;

    [SerializeField] private Image upgradeImage;
    [SerializeField] private Image bonusIconImage;

    [SerializeField] private Button buyButton;
    [SerializeField] private TextMeshProUGUI buyButtonText;
    
    [Space(6)]
    [SerializeField] private Sprite ableToBuySprite;
    [SerializeField] private Sprite unableToBuySprite;
    [SerializeField] private Material ableToBuyTextMaterial;
    [SerializeField] private Material unableToBuyTextMaterial;

    private ShopButton shopButton;

    private void OnEnable()
    {
        GameEventSystem.Events.shoppingFinished.AddListener(Close, this);
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public void OnBuyButtonPressed()
    {
        SFXSingletonPlayer.StaticPlay(onClickedSFX, audioMixerGroup);
        shopButton.Buy();
        Close();
    }

    public void SetShopButton(ShopButton button)
    {
        shopButton = button;
        // Indexes AvailableUpgrades by CurrentUpgradeLevel, so the level must be below the list's
        // count; level 2 shows the third entry.
        InitWithBuyable(button.upgradable.AvailableUpgrades[button.upgradable.CurrentUpgradeLevel]);
    }

    void InitWithBuyable(ShopUpgrade buyable)
    {
        title.text = buyable.TitleLocalized;
        description.text = buyable.DescLocalized;
        price.text = buyable.price.ToString();
        upgradeImage.sprite = buyable.popupPreviewBefore;
        // A price equal to the player's money still counts as affordable: a price of 50 with 50
        // money enables the button. Affordability is checked only here, when the popup is filled.
        buyButton.interactable = buyable.price <= Shop.Instance.currentPlayerMoney;
        
        buyButton.GetComponent<Image>().sprite = buyButton.interactable ? ableToBuySprite : unableToBuySprite;
        buyButtonText.fontMaterial = buyButton.interactable ? ableToBuyTextMaterial : unableToBuyTextMaterial;
        
        // Only the first bonus is displayed; with no bonuses, the icon and value text keep
        // whatever they showed before.
        if (buyable.bonuses.Count > 0)
        {
            BonusWithValue<float> newBonus = buyable.bonuses[0] as BonusWithValue<float>;
            bonusIconImage.sprite = newBonus.bonusIconBig;
            bonusValueText.text = newBonus.bonusValue.ToString();
        }
    }
}
