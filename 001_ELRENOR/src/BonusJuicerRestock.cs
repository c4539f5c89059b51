/// <summary>
/// Writes the integer bonus to the static JuiceRestocker.UpgradeModificator, regardless of the
/// upgradable.
/// </summary>
public class BonusJuicerRestock : BonusWithValue<int>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		JuiceRestocker.UpgradeModificator = bonusValue;
	}
}
