/// <summary>
/// Placeholder bonus for upgrades that change only visuals.
/// </summary>
public class BonusNone : Bonus
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		// Do nothing, as it's none bonus.
	}
}
