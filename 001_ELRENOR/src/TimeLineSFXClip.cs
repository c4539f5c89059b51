/*
 * Clip asset that creates a TimeLineSFXBehaviour playable from its template. ClipCaps.None gives
 * the clip no blending or clip-in support.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class TimeLineSFXClip : PlayableAsset, ITimelineClipAsset
{
    public TimeLineSFXBehaviour template = new TimeLineSFXBehaviour();
    public ClipCaps clipCaps
    {
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<TimeLineSFXBehaviour>.Create(graph, template);
        var behaviour = playable.GetBehaviour();
        return playable;
    }
}
