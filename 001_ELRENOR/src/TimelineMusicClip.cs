/*
 * Clip asset that creates a TimelineMusicBehaviour from its template. ClipIn lets the clip start
 * at an offset.
 */
using UnityEngine;
using ELRENOR;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[System.Serializable]
public class TimelineMusicClip : PlayableAsset, ITimelineClipAsset
{
    public TimelineMusicBehaviour template = new TimelineMusicBehaviour();
    public ClipCaps clipCaps
    {
        get { return ClipCaps.ClipIn; }
    }

    public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<TimelineMusicBehaviour>.Create (graph, template);

        return playable;
    }
}
