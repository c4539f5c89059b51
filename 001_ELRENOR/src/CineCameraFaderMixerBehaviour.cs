/*
 * Blends the colours of weighted fade clips and passes the result to the bound CameraGroup each
 * frame. Does nothing while an overlay dialog is shown, while a skip fade runs, or when the
 * director reports a skip or disabled camera control.
 */
using UnityEngine;
using UnityEngine.Playables;

public class CineCameraFaderMixerBehaviour : PlayableBehaviour
{
    private CameraGroup m_TrackBinding;
    private readonly Color m_DefaultColor = Color.clear;

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        if (CinematicOverlayDialogBehaviour.OverlayDialogOn || Skip.Fading) return;

        // The binding is read again every frame rather than cached.
        m_TrackBinding = playerData as CameraGroup;

        if (m_TrackBinding == null)
            return;

        int inputCount = playable.GetInputCount ();

        Color blendedColor = Color.clear;
        float totalWeight = 0f;
        float greatestWeight = 0f;
        int numInputs = 0;

        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);
            ScriptPlayable<CineCameraFaderBehaviour> inputPlayable = (ScriptPlayable<CineCameraFaderBehaviour>)playable.GetInput(i);
            CineCameraFaderBehaviour input = inputPlayable.GetBehaviour ();

            blendedColor += input.color * inputWeight;
            totalWeight += inputWeight;

            if (inputWeight > greatestWeight)
            {
                greatestWeight = inputWeight;
            }

            if (!Mathf.Approximately (inputWeight, 0f)) numInputs++;
        }

        // Leftover weight goes to transparent: one black clip at weight 0.25 gives black at alpha
        // 0.25.
        Color finalColor = blendedColor + m_DefaultColor * (1f - totalWeight);

        // Checked after blending, so a skipped cinematic leaves the camera colour as it was.
        if (CineDirectorController.Instance != null && (CineDirectorController.Instance.skipped||CineDirectorController.disableCameraControll))
        {
            return;
        }

        m_TrackBinding.SetCamera (finalColor);
    }
}
