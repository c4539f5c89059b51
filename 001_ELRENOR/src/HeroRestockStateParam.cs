/*
 * Restock button work parameter whose stateType routes it to HeroRestockState.
 */
using UnityEngine;

using Prime31.StateKit;
using ELRENOR;

public class HeroRestockStateParam : WorkStateParam<RestockButton>
{
    public HeroRestockStateParam( RestockButton button ) : base( button )
    {
        stateType = typeof( HeroRestockState );
    }
}
