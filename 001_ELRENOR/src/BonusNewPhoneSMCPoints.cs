/// <summary>
/// Sets the static SmcManager.BonusValueModifier to the bonus and sets
/// PhoneObjective.IsPhoneEv2Buyed to true.
/// </summary>
public class BonusNewPhoneSMCPoints : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		SmcManager.BonusValueModifier = bonusValue;
		PhoneObjective.IsPhoneEv2Buyed = true;
	}
}
