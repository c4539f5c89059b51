/*
 * Scales a RestockButton's work animation duration by the bonus and truncates to int; other
 * upgradables are ignored.
 */
using UnityEngine;

public class BonusRestockSpeed : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		var button = upgradable as RestockButton;
		if (!button)
			return;

		button.workAnimation.duration = (int)(button.workAnimation.duration * bonusValue);
	}
}
