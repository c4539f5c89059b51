/*
 * Timeline clip asset for a facial expression: each clip instance gets a playable built from a
 * copy of its serialized template, and the clip allows every clip capability.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CineCharacterExpressionClip : PlayableAsset, ITimelineClipAsset
{
    public CineCharacterExpressionBehaviour template = new CineCharacterExpressionBehaviour ();

    public ClipCaps clipCaps
    { get { return ClipCaps.All; } }

    public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<CineCharacterExpressionBehaviour>.Create (graph, template);
        return playable;
    }
}
