/*
 * Parameter carrying an order into SelfTreatmentState.
 */
using ELRENOR.Core;

public class SelfTreatmentParam : ParamForState<SelfTreatmentState>
{
    public CustomerParameters.Order order;

    public SelfTreatmentParam( CustomerParameters.Order order )
    {
        this.order = order;
    }
}
