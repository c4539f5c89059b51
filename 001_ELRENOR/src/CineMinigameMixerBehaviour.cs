using UnityEngine;
using UnityEngine.Playables;
using ELRENOR;

/// <summary>
/// Mixer with no per-frame work; the behaviours act by themselves in OnBehaviourPlay.
/// </summary>
public class CineMinigameMixerBehaviour : PlayableBehaviour
{
    // NOTE: This function is called at runtime and edit time.  Keep that in mind when setting the values of properties.
    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
    }
}
