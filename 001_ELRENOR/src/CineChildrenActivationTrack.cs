/*
 * Timeline track that binds to a Transform and holds child activation clips. Its mixer is a
 * behaviour that does nothing, so each clip drives the children itself.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor (0.855f, 0.8623f, 0.870f)]
[TrackClipType (typeof (CineChildrenActivationClip))]
[TrackBindingType (typeof (Transform))]
public class CineChildrenActivationTrack : CustomTrack
{
    public override Playable CreateTrackMixer (PlayableGraph graph, GameObject go,
        int inputCount)
    {
        return ScriptPlayable<CineChildrenActivationMixerBehaviour>.Create (graph, inputCount);
    }
}
