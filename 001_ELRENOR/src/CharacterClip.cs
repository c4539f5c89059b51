/*
 * Base for character timeline clips; subclasses may override clipCaps, which defaults to none.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public abstract class CharacterClip : PlayableAsset, ITimelineClipAsset
{
    public virtual ClipCaps clipCaps => ClipCaps.None;
}
