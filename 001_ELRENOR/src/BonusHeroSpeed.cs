/*
 * Copies the float bonus into the static Hero.speedBonus, whatever upgradable receives it.
 */
using UnityEngine;

public class BonusHeroSpeed : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		Hero.speedBonus = bonusValue;
	}
}
