/// <summary>
/// Carries one order, set at construction, as BarCustomCheckoutState's parameter object.
/// </summary>
public class BarCustomCheckoutParams : ELRENOR.Core.ParamForState<BarCustomCheckoutState>{

	public CustomerParameters.Order order;

	public BarCustomCheckoutParams(CustomerParameters.Order order)
	{
		this.order = order;
	}
}
