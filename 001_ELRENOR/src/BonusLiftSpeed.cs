/*
 * Sets the static LiftStation.TravelDelayModifier to the bonus, whatever upgradable is passed.
 */
using UnityEngine;

public class BonusLiftSpeed : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		LiftStation.TravelDelayModifier = bonusValue;
	}
}
