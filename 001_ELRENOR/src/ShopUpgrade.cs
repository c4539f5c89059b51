/*
 * Describes one purchasable upgrade tier as an asset: money and diamond prices, localized title
 * and text, before/after previews, child objects to toggle and bonuses.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class ShopUpgrade : ScriptableObject {
    public int price;
    /// <summary>
    /// When above 0, Shop.BuyItem charges diamonds instead of money.
    /// </summary>
    public int diamondPrice;
    public bool allScenes;

    public string title;

    [TextArea]
    public string description;

    //PREVIEWS
    [FormerlySerializedAs("popupPreview")] public Sprite popupPreviewBefore;
    public Sprite popupPreviewAfter;

    [FormerlySerializedAs("shopPreviewComposition")] public RectTransform shopPreviewCompositionBefore;
    public RectTransform shopPreviewCompositionAfter;

    public Sprite inGameSprite;
    public List<string> childrenToActivate;
    public List<string> childrenToDeactivate;

    public Sprite balloonSprite;

    public string TitleLocalized => Localization.Localize(title);

    public string DescLocalized => Localization.Localize(description);

    public List<Bonus> bonuses;
}
