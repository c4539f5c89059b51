/*
 * Timeline track binding a Camera to shaker clips and creating the shaker mixer that starts and
 * stops shakes.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

[TrackColor (0.855f, 0.8623f, 0.87f)]
[TrackClipType(typeof (CineCameraShakerClip))]
[TrackBindingType (typeof (Camera))]
public class CineCameraShakerTrack : CustomTrack
{

    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        return ScriptPlayable<CineCameraShakerMixerBehaviour>.Create(graph, inputCount);
    }

}
