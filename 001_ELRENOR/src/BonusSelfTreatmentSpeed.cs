/*
 * For a Station, swaps every SelfTreatment service for a same-named clone whose customer work
 * animation duration is scaled by the bonus.
 */
using UnityEngine;

public class BonusSelfTreatmentSpeed : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		var station = upgradable as Station;
		if (!station)
			return;
		InstantiateStationParameters(station);
		for (int x = station.parameters.services.Length - 1; x >= 0; --x)
		{
			var selfTreat = station.parameters.services[x] as SelfTreatment;
			if (selfTreat)
			{
				string name = selfTreat.name;
				station.parameters.services[x] = Instantiate(selfTreat);
				// The new duration is read from the original selfTreat, so 600 × 0.5 gives 300
				// after truncation to int.
				station.parameters.services[x].name = name;
				(station.parameters.services[x] as SelfTreatment).customerWorkAnimation.duration = (int)(selfTreat.customerWorkAnimation.duration * bonusValue);
			}
		}
	}
}
