/*
 * For a Station, each service slot that holds the configured ProductRequest gets a same-named
 * clone whose heartPointMultiplier is the bonus.
 */
using UnityEngine;

public class BonusRequestPoints : BonusWithValue<float>
{
	[SerializeField] private ProductRequest productRequest;

	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		Station station = upgradable as Station;
		if (! station)
			return;
		InstantiateStationParameters(station);
		for (int x = station.parameters.services.Length - 1; x >= 0; --x)
		{
			ProductRequest req = station.parameters.services[x] as ProductRequest;
			if (req && req == productRequest) // null and equal operator overloading check is made
			{
				string name = req.name;
				// The change goes to a clone, so the referenced request stays as it was. The name
				// is saved first because Instantiate adds a "(Clone)" suffix.
				station.parameters.services[x] = Instantiate(req);
				station.parameters.services[x].name = name;
				station.parameters.services[x].heartPointMultiplier = bonusValue;
			}
		}
	}
}
