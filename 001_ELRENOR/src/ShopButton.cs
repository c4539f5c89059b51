/*
 * Draws one world-space price tag for a scene upgradable and starts its purchase: Shop creates
 * these buttons and sets upgradable, RefreshButton places and colours the tag from the current
 * tier, a click opens BuyUpgradePopup for this button, and Buy hands the purchase to
 * Shop.Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using ELRENOR;
using TMPro;
using DG.Tweening;

public class ShopButton : ELRENORMono {

    #region Variables
    [Header("Button")]
    [NotNull]
    [SerializeField]
    protected Canvas myCanvas;

    [NotNull]
    [SerializeField]
    protected RectTransform rectTransform;

    [SerializeField] protected Image objectOutline;

    [Header("Price Tag")]
    [SerializeField]
    protected TextMeshProUGUI textPrice;

    [SerializeField]
    protected Image priceTagImage;

    [SerializeField]
    [Space(6)]
    protected Sprite ableToBuySprite;

    [SerializeField]
    protected Sprite unableToBuySprite;

    [Header("SFX")]
    [SerializeField]
    protected

    UnityEngine.Audio.AudioMixerGroup audioMixerGroup = null;

    [SerializeField]
    protected

    SFX onClickSFX = null;

    [Header("VFX")]
    [SerializeField]
    protected GameObject boughtVFX = null;

    [HideInInspector]
    public IUpgradable upgradable;

    #endregion
    /// <summary>
    /// Refreshes the UI button and changes its appearance depending on whether its unable or ready to buy.
    /// </summary>
    public void RefreshButton() {

        if (upgradable == null) {
            return;
        }

        // Unity's bool test on the tier asset rejects a missing or destroyed one;
        // CurrentUpgradeLevel must also be a valid index into AvailableUpgrades.
        if (!upgradable.AvailableUpgrades[upgradable.CurrentUpgradeLevel]) {
            Debug.LogError("IUpgradable has a null ShopUgrade!", upgradable.GetGameObject());
            return;
        }

        Vector3 outlinePosition = upgradable.ShopOutlinePosition;

        PlaneAnchor pa = upgradable.GetGameObject().GetComponent<PlaneAnchor>();
        if (pa) {
            outlinePosition.z = pa.OffsetAnchor.WorldPosition.z;
        }

        myCanvas.worldCamera = Camera.main;
        // The float is truncated before scaling, so nearer tags (smaller z) draw on top: z 2.7
        // gives -20, z -1.5 gives 10.
        myCanvas.sortingOrder = (int)outlinePosition.z * -10;

        int upgradePriceCost = upgradable.AvailableUpgrades[upgradable.CurrentUpgradeLevel].price;
        textPrice.text = upgradePriceCost.ToString();
        // An equal price and balance counts as affordable, matching Shop.CanBuyItem.
        priceTagImage.sprite = (upgradePriceCost > Shop.Instance.currentPlayerMoney) ? unableToBuySprite : ableToBuySprite;

        this.transform.position = outlinePosition;
        priceTagImage.transform.position = upgradable.ShopPriceTagPosition;
    }

    public void OnButtonClicked() {
        this.ShowBuyPopUp();
    }

    private void ShowBuyPopUp() {

        BuyUpgradePopup popup = PopupManager.PopWindow<BuyUpgradePopup>(PopupManager.popupList.buyUpgradePopup);
        popup.SetShopButton(this);
    }


    public void Buy() {
        // Moving the effect out first keeps it alive when the shop destroys this button after the
        // last tier is bought.
        this.boughtVFX.transform.SetParent(this.transform.parent);
        this.boughtVFX.gameObject.SetActive(true);

        Shop.Instance.BuyUpgradeFromShopButton(this);
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.shopPurchaseSFX, ScriptableObjectSingleton<GameParameters>.Instance.scoreAMG);
    }
}
