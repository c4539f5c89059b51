/*
 * Abstract timeline track base whose binding must be a CharacterBehaviour.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

[TrackBindingType(typeof(CharacterBehaviour))]
public abstract class CharacterTrack : CustomTrack
{
}
