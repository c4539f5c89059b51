/*
 * A Service with an editable balloon sprite and an instant flag, available in every level.
 * Automatic treatments give no mood gain; the others use the game-wide maximum for self treatment.
 */
using UnityEngine;
using ELRENOR;

public class SelfTreatment : Service 
{
	[SerializeField]
	private Sprite balloonSprite;
	public override Sprite GetBalloonSprite()
	{
		return balloonSprite;
	}

	[Header("Instant complete order (no anim)")]
	public bool IsInstant;

	public override int GetMaxMoodGain()
	{
		return IsAutomatic ? 0 : ScriptableObjectSingleton<GameParameters>.Instance.maxMoodGainForSelfTreatment;
	}
	
	public override bool CanBeProvidedInLevel(LevelBalancing levelBalancing)
	{
		return true;
	}
	
	public void SetBalloonSprite(Sprite sprite)
	{
		balloonSprite = sprite;
	}
}
