/*
 * Forwards the float bonus to the listeners of the global mouseUpgrade event, regardless of the
 * upgradable.
 */
using ELRENOR;

public class BonusMouseShowTime : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		ELRENOR.GameEventSystem.Events.mouseUpgrade.Invoke(bonusValue);
	}
}
