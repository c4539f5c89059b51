/*
 * Timeline clip creating fade playables from its template with every clip capability enabled; each
 * created playable is given a half-second duration.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CineCameraFaderClip : PlayableAsset, ITimelineClipAsset
{
    public CineCameraFaderBehaviour template = new CineCameraFaderBehaviour ();

    public ClipCaps clipCaps { get { return ClipCaps.All; } }

    public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
    {
        var play = ScriptPlayable<CineCameraFaderBehaviour>.Create (graph, template);
        play.SetDuration(0.5f);
        return play;
    }
}
