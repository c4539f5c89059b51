/// <summary>
/// Assigns the integer bonus to the static LimeCutRestocker.FruitCutBonus, regardless of the
/// upgradable.
/// </summary>
public class BonusLimeCutMinigame : BonusWithValue<int>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		LimeCutRestocker.FruitCutBonus = bonusValue;
	}
}
