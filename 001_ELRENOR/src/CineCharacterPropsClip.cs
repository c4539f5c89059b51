/*
 * Timeline clip asset for hand props: it creates a script playable from its template behaviour,
 * and ClipCaps.None declares no extra clip capabilities such as blending or looping.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CineCharacterPropsClip : PlayableAsset, ITimelineClipAsset
{
    public CineCharacterPropsBehaviour template = new CineCharacterPropsBehaviour();

    public ClipCaps clipCaps
    {
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<CineCharacterPropsBehaviour>.Create(graph, template);
        return playable;
    }
}
