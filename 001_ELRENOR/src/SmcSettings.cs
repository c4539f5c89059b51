/*
 * Holds the SMC configuration that SmcManager reads: ordered tiers, rewards per customer class,
 * and points for each phone event step.
 */
using ELRENOR;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SmcSettings : ScriptableObjectSingleton<SmcSettings>
{
	/// <summary>
	/// Order matters: SmcManager indexes this list by its saved tier index and treats the last
	/// entry as the final tier.
	/// </summary>
	public List<SmcTier> SmcTiers;
	public List<SmcCustomerClass> SmcCustomerClass;
	public List<int> SmcEventStepPoints;
}

[Serializable]
public class SmcTier
{
	public string Name;
	public string NameLocalKey;
	public string NameLocal => Localization.Localize(NameLocalKey);
	public int MaxScore;

	/// <summary>
	/// This tier's position in the manager's settings list, or 0 if absent; SmcManager.Instance
	/// must be set.
	/// </summary>
	public int Number => SmcManager.Instance.NumberOfTier(this);

	public string RewardDescription;
	public string DescriptionLocal => Localization.Localize(RewardDescription);

	public Sprite TierSprite;
	public Sprite RewardSprite;

	public UpgradeInfo ShopUpgrade;
	public Color color;

}
