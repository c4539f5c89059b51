/*
 * Searches the scene for every Station whose parameters reference the configured StationParameters
 * and scales its mood-drop duration by the bonus. The upgradable argument plays no part.
 */
using UnityEngine;

public class BonusStationTreatmentSpeed : BonusWithValue<float>
{
	public StationParameters station;

	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		var stations = FindObjectsOfType<Station>();
		for (int x = stations.Length - 1; x >= 0; --x)
		{
			if (stations[x].parameters == station)
			{
				InstantiateStationParameters(stations[x]);
				stations[x].parameters.customerMoodDroppingDuration = (int)(stations[x].parameters.customerMoodDroppingDuration * bonusValue);
			}
		}
	}
}
