/*
 * Popup that offers one sticker for diamonds. It shows the sticker's sprite and price and enables
 * the purchase button only when the player has enough diamonds. Buying spends the price, places
 * the sticker, marks it purchased, raises events and closes the popup.
 */
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseStickerPopup : PopupBaseWindow
{
    [SerializeField]
    private Image stickerImage;

    [SerializeField]
    private TextMeshProUGUI stickerPriceText;

    [SerializeField]
    private Button purchaseButton;

    private StickerData _data;

    public void InitWithStickerData(StickerData data)
    {
        _data = data;

        stickerImage.sprite = data.StickerImage;

        stickerPriceText.text = "x" + data.diamondPrice;

        // Affordability is checked only here, when the popup is filled, and not again when the
        // button is pressed.
        purchaseButton.interactable = ScoreSystem.GetAvailableDiamonds() >= _data.diamondPrice;
    }

    public void OnPurchaseButtonPressed()
    {
        ScoreSystem.SpendDiamonds(_data.diamondPrice);

        // A fixed position (Vector3.left, zValue 1), so a bought sticker counts as placed right
        // away.
        var pos = new StickerManager.StickerPosition(Vector3.left, 1);
        
        StickerManager.PlaceSticker(_data, pos);
        
        // stickerPlaced fires before PurchaseSticker saves the purchased flag.
        GameEventSystem.Events.stickerPlaced.Invoke(_data);
        
        StickerManager.PurchaseSticker(_data);
        
        GameEventSystem.Events.stickerWindowEdit.Invoke(_data);

        Close();
    }
}
