/*
 * Parameters for two persistent-customer states. One carries a spawn station for
 * PersistentAvailableState; the other holds no data and serves PersistentBackToStationState.
 */
using UnityEngine;

using Prime31.StateKit;
using ELRENOR;
using ELRENOR.Core;

public class PersistentAvailableParam : ParamForState<PersistentAvailableState>
{
    public PersistentCustomerSpawnStation SpawnStation;

    public PersistentAvailableParam() { }
}

/// <summary>
/// Persistent customer belongs to his station.
/// </summary>
public class PersistentBackToStationParam : ParamForState<PersistentBackToStationState>
{
    public PersistentBackToStationParam() { }
}
