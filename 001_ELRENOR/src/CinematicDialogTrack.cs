/*
 * Blue timeline track for CinematicDialogClip clips; its mixer supplies each clip's character.
 */
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0f, 0.4866645f, 1f)]
[TrackClipType(typeof(CinematicDialogClip))]
public class CinematicDialogTrack : CharacterTrack
{
    public override Playable CreateTrackMixer(PlayableGraph graph, UnityEngine.GameObject go, int inputCount)
    {
        return ScriptPlayable<CinematicDialogMixerBehaviour>.Create(graph, inputCount);
    }
}
