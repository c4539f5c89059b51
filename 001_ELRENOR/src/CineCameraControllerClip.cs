/*
 * Timeline clip that creates camera-controller playables from its serialized template and supports
 * blending, so overlapping clips mix their position and zoom.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CineCameraControllerClip : PlayableAsset, ITimelineClipAsset
{
    public CineCameraControllerBehaviour template = new CineCameraControllerBehaviour ();

    public ClipCaps clipCaps { get { return ClipCaps.Blending; } }

    public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
    {
        var play = ScriptPlayable<CineCameraControllerBehaviour>.Create (graph, template);
        return play;
    }
}
