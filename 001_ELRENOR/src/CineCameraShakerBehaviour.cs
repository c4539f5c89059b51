using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CineCameraShakerBehaviour : PlayableBehaviour
{
    /// <summary>
    /// Shake settings used when this clip's weight reaches full.
    /// </summary>
    public ShakeParameters ShakeParameters;
    public bool shake3D;

    //Called when the owning graph starts playing
    public override void OnGraphStart(Playable playable)
    {

    }
}
