/*
 * Sends a customer to a matching station with no player input. PrepareCustomer collects the
 * matching stations in ascending upgrade order and sets up no balloon or clicks. update then scans
 * that list from its end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Prime31.StateKit;
using ELRENOR;

public class AutomaticAssignStationParam : AskForStationParam
{
    public AutomaticAssignStationParam( CustomerParameters.Order order ) : base( order )
    {
        // Overriding stateType sends these shared parameters to this state rather than
        // AskForStationState.
        stateType = typeof( AutomaticAssignStationState );
    }
}

/// <summary>
/// Customer state when a customer is waiting for a station with no player interved to choose the station.
/// </summary>
public class AutomaticAssignStationState : AskForStationState
{
    private List<Station> potentialStations;

    public AutomaticAssignStationState() : base() { }

    protected override void PrepareCustomer()
    {
        potentialStations = new List<Station>();
        Station.GetMatchingStations( myParams.order.station, potentialStations );
        potentialStations.Sort( ( s1, s2 ) => s1.CurrentUpgradeLevel - s2.CurrentUpgradeLevel );
    }

    public override void OnSelected()
    { }

    public override void OnDeselected()
    { }

    public override void update( float deltaTime )
    {
        int index = potentialStations.Count;
        // Scanning from the back favours higher upgrade levels. For example, levels [0, 2, 1] sort
        // to [0, 1, 2], and a free level-2 station is taken first.
        while ( --index >= 0 ) {
            Station station = potentialStations[index];
            if ( station.IsFree() ) {
                GoToStation( station );
                return;
            }
        }
        base.update( deltaTime );
    }

    /// <summary>
    /// Left empty, so automatic moves fire no quickAssign event and play no voice line.
    /// </summary>
    protected override void OnGotoStation()
    {
    }
}
