/*
 * Checkout subclass that adds nothing to BarCustomCheckout beyond an empty constructor.
 */
using ELRENOR;
using UnityEngine;

public class OfficeCheckoutTreatment : BarCustomCheckout {

	public OfficeCheckoutTreatment() {
	}

}
