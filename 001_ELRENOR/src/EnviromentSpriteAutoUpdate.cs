/*
 * Replaces a sprite once a given level has a recorded result, using the assigned sprite or, when
 * none is assigned, one loaded by name from EV2Sprites, then refreshes the material control.
 */
using ELRENOR;
using UnityEngine;

public class EnviromentSpriteAutoUpdate : ELRENORMono
{
	[Tooltip("Update sprite after this balancing is completed")]
	[SerializeField] LevelBalancing balancing;
	[Tooltip("New Sprite")]
	[SerializeField] Sprite spriteForChange;
	[SerializeField] string spriteForChangeInResources;
	[SerializeField] SpriteRenderer spriteRenderer;
	[SerializeField] SimpleInstancedMaterialControl materialControl;
	public static bool BlinkBlocker;


	void OnEnable()
	{
		UpdateSprite();
	}


	/// <summary>
	/// Leaves the sprite and material untouched while the level has no result; it runs on every
	/// enable and can also be called from outside.
	/// </summary>
	public void UpdateSprite()
	{
		if (ScoreSystem.GetLevelResult(balancing) != null)
		{
			if (spriteForChange == null)
			{
				spriteRenderer.sprite = Resources.Load<Sprite>("EV2Sprites/" + spriteForChangeInResources);
			}
			else
			{
				spriteRenderer.sprite = spriteForChange;
			}
			materialControl.UpdateData();
		}
	}

	void OnDisable()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}
}
