/// <summary>
/// Sets a Station's heartPointMultiplier to the bonus after InstantiateStationParameters, and skips
/// other upgradables.
/// </summary>
public class BonusStationHeartPoints : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		Station station = upgradable as Station;
		if (! station)
			return;
		InstantiateStationParameters(station);
		station.heartPointMultiplier = bonusValue;
	}
}
