/// <summary>
/// Writes the float bonus to the static SmcManager.BonusPerCustomerValueModifier, regardless of the
/// upgradable.
/// </summary>
public class BonusPhotoSmcPoints : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		SmcManager.BonusPerCustomerValueModifier = bonusValue;
	}
}
