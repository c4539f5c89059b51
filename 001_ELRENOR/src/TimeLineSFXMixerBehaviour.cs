/*
 * Mixer with no overrides, so each SFX clip behaviour acts alone.
 */
using UnityEngine;
using UnityEngine.Playables;

public class TimeLineSFXMixerBehaviour : PlayableBehaviour
{
 
}
