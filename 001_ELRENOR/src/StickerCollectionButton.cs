/*
 * Opens the sticker collection window through PopupManager when pressed.
 */
using ELRENOR;
using UnityEngine;

public class StickerCollectionButton : MonoBehaviour
{
	public void OnPressed()
	{
		PopupManager.PopWindow<StickerCollectionWindow>(PopupManager.popupList.stickerCollectionWindow);
	}
}
