/// <summary>
/// An integer bonus whose ApplyToUpgradable has an empty body and changes no state.
/// </summary>
public class BonusInitialMood : BonusWithValue<int>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
	}
}
