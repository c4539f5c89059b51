/*
 * Parameter for CustomerCheckoutState that carries a checkout station spot.
 */
using UnityEngine;

using Prime31.StateKit;
using ELRENOR;
using ELRENOR.Core;

public class CustomerCheckoutParam : ParamForState<CustomerCheckoutState>
{
    public CheckoutStation.Spot spot;

    public CustomerCheckoutParam( CheckoutStation.Spot spot )
    {
        this.spot = spot;
    }
}
