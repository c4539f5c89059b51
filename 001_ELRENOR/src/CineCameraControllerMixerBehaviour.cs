/*
 * Mixes camera-controller clips each frame into a weighted position and zoom for the bound
 * CameraGroup, and resets the camera when no clip has weight. Subscribes to the skip,
 * intro-finished and outro-finished events on creation and unregisters from all events on destroy.
 * Once any of those events fires, the skiped flag stops all further mixing. An outro ending always
 * resets the camera's base orthographic size and zoom, while a skip or an intro ending resets them
 * only when the intro is the cinematic being played.
 */
using UnityEngine;
using UnityEngine.Playables;

public class CineCameraControllerMixerBehaviour : PlayableBehaviour
{
    private bool hasResetCamera;
    private bool skiped;

    public override void OnPlayableCreate(Playable playable)
    {
        base.OnPlayableCreate(playable);

        ELRENOR.GameEventSystem.Events.cinematicSkipped.AddListener(OnCinematicSkipped, this);
        // Intro finishing is handled the same way as a skip.
        ELRENOR.GameEventSystem.Events.introFinished.AddListener(OnCinematicSkipped, this);
        ELRENOR.GameEventSystem.Events.outroFinished.AddListener(OnOutroFinished, this);
    }

    void OnCinematicSkipped()
    {
        skiped = true;

        if (!_cameraGroup)
        {
            _cameraGroup = Object.FindObjectOfType<CameraGroup>();
        }

        // On skip, the camera is reset only when the cinematic being played is the intro.
        if (_cameraGroup && CineDirectorController.Instance.cinematicToPlay == CinematicData.Type.Intro)
        {
            _cameraGroup.ResetBaseOrthographicSizeAndZoom();
        }
    }

    void OnOutroFinished()
    {
        skiped = true;

        if (!_cameraGroup)
        {
            _cameraGroup = Object.FindObjectOfType<CameraGroup>();
        }

        if (_cameraGroup)
        {
            _cameraGroup.ResetBaseOrthographicSizeAndZoom();
        }
    }

    public override void OnPlayableDestroy(Playable playable)
    {
        base.OnPlayableDestroy(playable);

        ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
    }

    private CameraGroup _cameraGroup;

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        if (skiped)
        {
            return;
        }
        int inputCount = playable.GetInputCount();
        Vector2 position = Vector3.zero;
        float zoomFactor = 0.0f;
        float totalWeight = 0.0f;

        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);
            ScriptPlayable<CineCameraControllerBehaviour> inputPlayable =
                (ScriptPlayable<CineCameraControllerBehaviour>) playable.GetInput(i);
            CineCameraControllerBehaviour input = inputPlayable.GetBehaviour();

            // Each clip's position already includes its scene offset; the weights are summed so
            // that gaps between clips can be detected.
            position += input.GetPosition() * inputWeight;
            zoomFactor += input.zoomFactor * inputWeight;
            totalWeight += inputWeight;
        }

        if (!_cameraGroup)
        {
            _cameraGroup = playerData as CameraGroup;
        }

        if (_cameraGroup != null)
        {
            if (totalWeight != 0f)
            {
                // Missing weight is filled with a neutral zoom of 1: one clip at weight 0.5 with
                // zoomFactor 2 gives 1 - 0.5 + 1 = 1.5.
                _cameraGroup.SetZoom(1 - totalWeight + zoomFactor);
                // The position gets no such fill, so at partial weight it is scaled toward zero.
                _cameraGroup.SetPosition(position);
            }
            else
            {
                // With no weighted clip, the camera returns to its base size and zoom.
                _cameraGroup.ResetBaseOrthographicSizeAndZoom();
            }
        }
        

    }
}
