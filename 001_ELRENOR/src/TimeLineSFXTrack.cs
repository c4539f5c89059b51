/*
 * Timeline track that holds TimeLineSFXClip clips, using the empty TimeLineSFXMixerBehaviour as
 * its mixer, with one input per clip.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

	[TrackColor(0.855f, 0.8623f, 0.87f)]
	[TrackClipType(typeof(TimeLineSFXClip))]
    public class TimeLineSFXTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return ScriptPlayable<TimeLineSFXMixerBehaviour>.Create(graph, inputCount);
        }
    }
