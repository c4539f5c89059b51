/*
 * Serializable GameEvent type carrying a Location payload.
 */
using System;
using ELRENOR;
using UnityEngine.Events;

[Serializable]
public class LocationEvent : GameEvent<Location> {}
