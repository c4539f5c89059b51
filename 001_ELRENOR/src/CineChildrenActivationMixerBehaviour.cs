/*
 * Track mixer that does nothing per frame, because each clip behaviour applies its own state.
 */
using UnityEngine;
using UnityEngine.Playables;

public class CineChildrenActivationMixerBehaviour : PlayableBehaviour
{
    public override void ProcessFrame (Playable playable, FrameData info, object playerData)
    {
        return;
    }
}
