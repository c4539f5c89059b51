/*
 * Station work parameter routed to HeroSimpleGameState, keeping the station-and-customer equality
 * of its base.
 */
using UnityEngine;

using Prime31.StateKit;
using ELRENOR;

public class HeroSimpleGameStateParam : StationWorkStateParam
{
    public HeroSimpleGameStateParam( Station station ) : base( station )
    {
        stateType = typeof( HeroSimpleGameState );
    }
}
