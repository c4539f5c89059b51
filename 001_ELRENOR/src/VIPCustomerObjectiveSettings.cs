/*
 * Level data read by the VIP customer objective; its step count is the number of product entries.
 */
using System.Collections.Generic;

public class VIPCustomerObjectiveSettings : BaseObjectiveSettings
{
	public Customer CustomerPrefab;
    public List<VipProductInfo> VipProductInfos;
    public CustomerParameters CustomerParameters;
	public int AskDelay = 5000;
	public int ArriveDelay = 5000;

	public override int GetObjectiveSteps() => VipProductInfos.Count;
}
