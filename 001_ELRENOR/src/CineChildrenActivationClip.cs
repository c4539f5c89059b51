/*
 * Timeline clip asset for child activation. It builds a playable from a copy of its template and
 * keeps a reference to the behaviour it created. The clip allows no blending or other clip
 * capabilities.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CineChildrenActivationClip : PlayableAsset, ITimelineClipAsset
{
    public CineChildrenActivationBehaviour behaviour;
    public GameObject theOwner;

    public CineChildrenActivationBehaviour template =
        new CineChildrenActivationBehaviour ();

    public ClipCaps clipCaps
    { get { return ClipCaps.None; } }


    public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
    {
        var playable =
            ScriptPlayable<CineChildrenActivationBehaviour>.Create (
                graph, template);
        // Holds the behaviour of the playable most recently created, not the template.
        behaviour = playable.GetBehaviour ();
        return playable;
    }
}
