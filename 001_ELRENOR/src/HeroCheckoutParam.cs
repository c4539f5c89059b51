/*
 * A parameter with no fields that selects HeroCheckoutState through its generic base.
 */
using UnityEngine;

using Prime31.StateKit;
using ELRENOR;
using ELRENOR.Core;

public class HeroCheckoutParam : ParamForState<HeroCheckoutState>
{
}
