/*
 * Timeline track that holds CineLookAtClip clips, which CineLookAtMixerBehaviour mixes.
 */
using UnityEngine.Playables;
using UnityEngine.Timeline;
using ELRENOR;

[TrackColor(1f, 0.73333f, 0f)]
[TrackClipType(typeof(CineLookAtClip))]
public class CineLookAtTrack : CharacterTrack
{
    public override Playable CreateTrackMixer(PlayableGraph graph, UnityEngine.GameObject go, int inputCount)
    {
        return ScriptPlayable<CineLookAtMixerBehaviour>.Create(graph, inputCount);
    }
    
    protected override Playable CreatePlayable(PlayableGraph graph, UnityEngine.GameObject go, TimelineClip clip)
    {
        ScriptPlayable<CineLookAtBehaviour> playable = (ScriptPlayable<CineLookAtBehaviour>)base.CreatePlayable(graph, go, clip);
        // The mixer reads clip.start and clip.duration through this reference to find the latest
        // clip that ended before the director time when the timeline is scrubbed backwards.
        playable.GetBehaviour().clip = clip;
        return playable;
    }
}
