/*
 * Runs the inherited global mood-drop bonus only when no LevelScheduler exists or the current
 * level's location matches this one.
 */
using UnityEngine;

public class BonusLocationMoodDropTime : BonusGlobalMoodDropTime
{
	[SerializeField] private LevelBalancing.LocationType location;
	
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		if (LevelScheduler.Instance != null && LevelScheduler.Instance.CurrentLevel.locationType != location)
			return;

		base.ApplyToUpgradable(upgradable);
	}
}
