/*
 * Scales a Station's customer mood-drop duration by the bonus and truncates, so 1000 × 1.25 gives
 * 1250; other upgradables are skipped.
 */
using UnityEngine;

public class BonusMoodDropTime : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		Station station = upgradable as Station;
		if (! station)
			return;
		InstantiateStationParameters(station);
		station.parameters.customerMoodDroppingDuration = (int)(station.parameters.customerMoodDroppingDuration * bonusValue);
	}
}
