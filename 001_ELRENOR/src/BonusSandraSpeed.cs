/// <summary>
/// Assigns the float bonus to the static Bell.UpgradeModifier, regardless of the upgradable passed.
/// </summary>
public class BonusSandraSpeed : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		Bell.UpgradeModifier = bonusValue;
	}
}
