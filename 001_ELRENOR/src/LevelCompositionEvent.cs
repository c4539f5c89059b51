/*
 * Serializable GameEvent types carrying a LevelComposition or a LevelBalancing payload.
 */
using System;
using ELRENOR;
using UnityEngine.Events;

[Serializable]
public class LevelCompositionEvent : GameEvent<LevelComposition> {}

[Serializable]
public class LevelBalancingEvent : GameEvent<LevelBalancing> {}
