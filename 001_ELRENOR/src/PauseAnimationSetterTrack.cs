/*
 * Timeline track that takes PauseAnimationSetterClip clips and mixes them with a
 * PauseAnimationSetterMixerBehaviour, which has one input per clip.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0.310f, 0.382f, 0.554f)]
[TrackClipType(typeof(PauseAnimationSetterClip))]
public class PauseAnimationSetterTrack : CharacterTrack
{
	public override Playable CreateTrackMixer (PlayableGraph graph, GameObject go, int inputCount)
	{
		return ScriptPlayable<PauseAnimationSetterMixerBehaviour>.Create (graph, inputCount);
	}
}
