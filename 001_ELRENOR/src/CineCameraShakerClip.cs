/*
 * Timeline clip creating shaker playables from its template. It declares no clip capabilities, so
 * shaker clips do not blend, and the mixer starts a shake only when one clip is at full weight.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CineCameraShakerClip : PlayableAsset, ITimelineClipAsset
{
    public CineCameraShakerBehaviour template = new CineCameraShakerBehaviour ();

    public ClipCaps clipCaps { get { return ClipCaps.None; } }

    public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<CineCameraShakerBehaviour>.Create (graph, template);
        CineCameraShakerBehaviour clone = playable.GetBehaviour ();
        return playable;
    }
}
