/*
 * Sets a Station's customerMoodDroppingDuration to int.MaxValue after
 * InstantiateStationParameters, and skips any other upgradable.
 */
using UnityEngine;

public class BonusInfiniteMoodDropTime : Bonus
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		Station station = upgradable as Station;
		if (! station)
			return;
		InstantiateStationParameters(station);
		station.parameters.customerMoodDroppingDuration = int.MaxValue;
	}
}
