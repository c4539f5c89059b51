/*
 * Track bound to a GameObject. The director hands that object to the mixer as playerData, and the
 * mixer has one input per clip.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0.000f, 0.4866645f, 1.000f)]
[TrackClipType(typeof(TimelineMaterialParametersClip))]
[TrackBindingType(typeof(GameObject))]
public class TimelineMaterialParametersTrack : CustomTrack
{
    public override void Bind (GameObject objectToBind, PlayableDirector director)
    {
        // Registers objectToBind as this track's generic binding on the given director.
        director.SetGenericBinding (this, objectToBind);
    }
    public override Playable CreateTrackMixer (PlayableGraph graph, GameObject go, int inputCount)
    {
        return ScriptPlayable<TimelineMaterialParametersMixerBehaviour>.Create (graph, inputCount);
    }
}
