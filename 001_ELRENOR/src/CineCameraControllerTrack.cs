/*
 * Timeline track binding a CameraGroup to camera-controller clips; its mixer blends those clips
 * and drives the camera each frame.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

[TrackColor(0.93f, 0.46f, 0.34f)]
[TrackBindingType(typeof(CameraGroup))]
[TrackClipType(typeof(CineCameraControllerClip))]
public class CineCameraControllerTrack : CustomTrack
{

    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        return ScriptPlayable<CineCameraControllerMixerBehaviour>.Create(graph, inputCount);
    }

}
