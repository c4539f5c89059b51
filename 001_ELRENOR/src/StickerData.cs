/*
 * Asset describing one sticker: its sprite, diamond price and stars required.
 */
using UnityEngine;

public class StickerData : ScriptableObject
{
    public Sprite StickerImage;

    public int diamondPrice;

    public int starsRequired;
}
