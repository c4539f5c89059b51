/*
 * A parameter with no fields that selects PersistentCustomerCheckoutState.
 */
using UnityEngine;

using Prime31.StateKit;
using ELRENOR;
using ELRENOR.Core;

public class PersistentCustomerCheckoutParam : ParamForState<PersistentCustomerCheckoutState> { }
