/*
 * Blue timeline track for CineMinigameClip clips; its mixer does nothing per frame, so each clip
 * acts alone.
 */
using UnityEngine.Playables;
using UnityEngine.Timeline;
using ELRENOR;


[TrackColor(0f, 0.4866645f, 1f)]
[TrackClipType(typeof(CineMinigameClip))]
public class CineMinigameTrack : CharacterTrack
{
    public override Playable CreateTrackMixer(PlayableGraph graph, UnityEngine.GameObject go, int inputCount)
    {
        return ScriptPlayable<CineMinigameMixerBehaviour>.Create(graph, inputCount);
    }
}
