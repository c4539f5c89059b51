using System;

/// <summary>
/// SMC points a served customer of one SMC type brings, listed in SmcSettings.
/// </summary>
[Serializable]
public class SmcCustomerClass
{
	public CustomerParameters.CharacterSmcType CharacterSmcType;
	public int RewardPerCustomer;
}
