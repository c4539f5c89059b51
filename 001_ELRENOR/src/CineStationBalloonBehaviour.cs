/*
 * Serializable character playable behaviour carrying station and service parameters; its
 * graph-start override does nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class CineStationBalloonBehaviour : CharacterPlayableBehaviour
{
    public StationParameters stationParameters;
    public Service serviceParameters;
        
    public override void OnGraphStart (UnityEngine.Playables.Playable playable)
    {
                
    }
}
