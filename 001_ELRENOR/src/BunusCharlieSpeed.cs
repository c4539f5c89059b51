/*
 * Copies the float bonus to the static Charlie.BonusSpedMultiplyer, whatever upgradable is passed
 * in.
 */
using UnityEngine;

public class BunusCharlieSpeed : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		Charlie.BonusSpedMultiplyer = bonusValue;
	}
}
