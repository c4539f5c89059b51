/*
 * Timeline track type that holds character prop clips, binds to a CharacterBehaviour, and builds a
 * CineCharacterPropsMixerBehaviour mixer sized to inputCount.
 */
using UnityEngine;
using UnityEngine.Timeline;

[TrackColor(0.855f, 0.8623f, 0.870f)]
[TrackClipType(typeof(CineCharacterPropsClip))]
[TrackBindingType(typeof(CharacterBehaviour))]
public class CineCharacterPropsTrack : CustomTrack
{
    public override UnityEngine.Playables.Playable CreateTrackMixer(UnityEngine.Playables.PlayableGraph graph, GameObject go, int inputCount)
    {
        return UnityEngine.Playables.ScriptPlayable<CineCharacterPropsMixerBehaviour>.Create (graph, inputCount);
    }
}
