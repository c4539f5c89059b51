/*
 * Timeline track for NavMesh movement clips, whose mixer is a
 * NavMeshCharacterControlMixerBehaviour with one input per clip. Each clip playable is cast to the
 * NavMesh behaviour type, so the base must build it from a NavMeshCharacterControlClip, and it is
 * handed its TimelineClip.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

using TrackColorAttribute = UnityEngine.Timeline.TrackColorAttribute;
using TrackClipTypeAttribute = UnityEngine.Timeline.TrackClipTypeAttribute;

[TrackColor(1, 0.60784316f, 0.043137256f)]
[TrackClipType(typeof(NavMeshCharacterControlClip))]
public class NavMeshCharacterControlTrack : CharacterTrack
{
	public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
	{
		return ScriptPlayable<NavMeshCharacterControlMixerBehaviour>.Create(graph, inputCount);
	}

	protected override Playable CreatePlayable(PlayableGraph graph, GameObject go, TimelineClip clip)
	{
		var playable = (ScriptPlayable<NavMeshCharacterControlBehaviour>)base.CreatePlayable(graph, go, clip);
		playable.GetBehaviour().clip = clip;
		return playable;
	}
}
