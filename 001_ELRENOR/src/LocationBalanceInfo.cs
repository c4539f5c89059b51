/*
 * Ties a location to the station parameters that the order popup offers for it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LocationBalanceInfo
{
    public Location Location;
    public List<StationParameters> StationParameterses;
}
