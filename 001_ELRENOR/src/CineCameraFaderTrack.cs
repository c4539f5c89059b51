/*
 * Timeline track binding a CameraGroup to fade clips and creating the fade mixer; property
 * gathering adds nothing beyond the base track.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

[TrackColor(0.96f, 0.66f, 0.55f)]
[TrackBindingType(typeof(CameraGroup))]
[TrackClipType(typeof(CineCameraFaderClip))]
public class CineCameraFaderTrack : CustomTrack
{

    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        return ScriptPlayable<CineCameraFaderMixerBehaviour>.Create (graph, inputCount);
    }

    public override void GatherProperties(PlayableDirector director, IPropertyCollector driver)
    {
        base.GatherProperties(director, driver);

    }
}
