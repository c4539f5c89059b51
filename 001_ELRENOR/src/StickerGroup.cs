/*
 * Named asset that groups stickers under a thumbnail; StickerManager.groups lists them.
 */
using System.Collections.Generic;
using UnityEngine;

public class StickerGroup : ScriptableObject
{
    public string displayName;

    public Sprite thumbnail;

    public List<StickerData> stickers;
}
