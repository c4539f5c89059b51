/*
 * For a Station, replaces each HeroService with a same-named clone whose hero timed animation
 * duration is multiplied by the bonus.
 */
using UnityEngine;

public class BonusTreatmentSpeed : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		var station = upgradable as Station;
		if (!station)
			return;
		InstantiateStationParameters(station);
		for (int x = station.parameters.services.Length - 1; x >= 0; --x)
		{
			var heroService = station.parameters.services[x] as HeroService;
			if (heroService)
			{
				string name = heroService.name;
				station.parameters.services[x] = Instantiate(heroService);
				// The duration comes from the original service, so 400 × 0.75 gives 300 after
				// truncation to int.
				station.parameters.services[x].name = name;
				(station.parameters.services[x] as HeroService).heroTimedAnimation.duration = (int)(heroService.heroTimedAnimation.duration * bonusValue);
			}
		}
	}
}
