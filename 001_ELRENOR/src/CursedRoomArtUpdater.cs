/*
 * On enable, swaps the floor and front sprites for those named by each data entry whose level has
 * a recorded result, loading them from the EV2Sprites resources folder, then refreshes both
 * material controls. Entries are checked in array order, so the last matching entry sets the final
 * sprites.
 */
using System.Collections;
using UnityEngine;

public class CursedRoomArtUpdater : MonoBehaviour
{
	[SerializeField] SpriteRenderer floorSprite;
	[SerializeField] SimpleInstancedMaterialControl floorControl;
	[SerializeField] SpriteRenderer frontSprite;
	[SerializeField] SimpleInstancedMaterialControl frontControl;
	[SerializeField] SpritePerBalancingData[] data;


	void OnEnable()
	{
		foreach (var gfxInfo in data)
		{
			if (ScoreSystem.GetLevelResult(gfxInfo.Balancing) != null)
			{
				floorSprite.sprite = Resources.Load<Sprite>("EV2Sprites/" + gfxInfo.FloorSprite);
				frontSprite.sprite = Resources.Load<Sprite>("EV2Sprites/" + gfxInfo.FrontSprite);
				// Unused assets are unloaded at the end of the frame, once the replaced sprites
				// are no longer referenced; one coroutine starts for each matching entry.
				StartCoroutine(Unload());
			}
		}

		floorControl.UpdateData();
		frontControl.UpdateData();
	}

	IEnumerator Unload()
	{
		yield return new WaitForEndOfFrame();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Pairs a level balancing with the resource names of the floor and front sprites to show once
	/// that level has a result.
	/// </summary>
	[System.Serializable]
	public class SpritePerBalancingData
	{
		public LevelBalancing Balancing;
		public string FloorSprite;
		public string FrontSprite;
	}
}
