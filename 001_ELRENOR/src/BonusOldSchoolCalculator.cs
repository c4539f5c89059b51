/// <summary>
/// Stores the integer bonus in the static VaultRestocker.MoneyRestockBonus, whatever upgradable is
/// passed.
/// </summary>
public class BonusOldSchoolCalculator : BonusWithValue<int>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		VaultRestocker.MoneyRestockBonus = bonusValue;
	}
}
