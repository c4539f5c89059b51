/*
 * Singleton asset holding the sticker groups and the book colours. Purchase and placement state is
 * kept in PlayerData under keys built from each sticker asset's name. "<name>_purchased" holds 1
 * once the sticker is bought, and "<name>_placed" holds a StickerPosition while it is placed.
 * Every purchase, placement or removal raises stickerDataChanged, and the book colour is stored as
 * an index into bookColors.
 */
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

public class StickerManager : ScriptableObjectSingleton<StickerManager>
{
    [System.Serializable]
	public class StickerPosition
	{
		/// <summary>
		/// The vector is kept as three floats and rebuilt by Position().
		/// </summary>
		private float position_x = 0;
		private float position_y = 0;
		private float position_z = 0;

		public int zValue = 0;

		public StickerPosition(Vector3 position, int zValue)
		{
			position_x = position.x;
			position_y = position.y;
			position_z = position.z;

			this.zValue = zValue;
		}

		public Vector3 Position()
		{
			return new Vector3(position_x, position_y, position_z);
		}
	}
	
	public StickerGroup[] groups;

	public List<Color> bookColors;

	/// <summary>
	/// Walks groups and stickers in order; with purchasedOnly, a sticker is kept only when its
	/// saved flag is 1. A sticker listed in two groups appears twice.
	/// </summary>
	public StickerData[] AllStickers(bool purchasedOnly = false)
	{
		var stickerList = new List<StickerData>();
		
		foreach (var g in groups)
		{
			foreach (var s in g.stickers)
			{
				if(!purchasedOnly || HasPurchasedSticker(s))
					stickerList.Add(s);
			}
		}
		
		return stickerList.ToArray();
	}

	public StickerData AnySticker()
	{
		// Picks a group first, so each group is equally likely whatever its size. With groups of 2
		// and 10, a sticker in the small group has chance 1/4 and one in the large group 1/20.
		StickerGroup randomGroup = groups.GetElementAtRandomIndex();

		StickerData randomSticker = randomGroup.stickers.ToArray().GetElementAtRandomIndex();

		return randomSticker;
	}

	public static bool HasPurchasedSticker(StickerData stickerData)
	{
		// Keyed by asset name, so stickers sharing a name share purchase state.
		return PlayerData.LoadInt(stickerData.name + "_purchased") == 1;
	}

	public static void PurchaseSticker(StickerData stickerData)
	{
		PlayerData.SaveInt(stickerData.name + "_purchased", 1);

		GameEventSystem.Events.stickerDataChanged.Invoke(stickerData);
		
		GameEventSystem.Events.stickerBought.Invoke(stickerData);
	}

	public static bool IsPlaced(StickerData stickerData)
	{
		// Placed means the key exists; the stored position is not examined.
		return PlayerData.HasKey(stickerData.name + "_placed");
	}

	public static void PlaceSticker(StickerData stickerData, StickerPosition position)
	{
		PlayerData.SaveObject(stickerData.name + "_placed", position);
		
		GameEventSystem.Events.stickerDataChanged.Invoke(stickerData);
	}

	public static StickerPosition GetStickerPosition(StickerData stickerData)
	{
		// Passed as the fallback to LoadObject for a sticker with no saved position.
		var defaultPosition = new StickerPosition(Vector3.back, 0);

		var position = PlayerData.LoadObject(stickerData.name + "_placed", defaultPosition) as StickerPosition;
		
		return position;
	}

	public static void RemoveSticker(StickerData stickerData)
	{
		// Deleting the key makes IsPlaced return false.
		PlayerData.Delete(stickerData.name + "_placed");
		
		GameEventSystem.Events.stickerDataChanged.Invoke(stickerData);
	}

	public static void SaveBookColor(Color newColor)
    {
		// IndexOf matches the first exactly equal colour; a colour at index 2 saves 2.
		int index = Instance.bookColors.IndexOf(newColor);
		PlayerData.SaveInt("BookColorIndex", index);
    }

	public static Color GetBookColor()
    {
		// The saved index is resolved against the current list, so reordering bookColors changes
		// which colour a saved index selects.
		int index = PlayerData.LoadInt("BookColorIndex");
		return Instance.bookColors[index];
    }
}
