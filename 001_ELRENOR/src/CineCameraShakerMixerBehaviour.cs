/*
 * Starts a camera shake when a shaker clip reaches full weight and stops it once no clip is fully
 * weighted, in play mode only. The shake is a shaker component added to the bound camera's object,
 * or to its parent when the camera is named "Main Camera"; the clip's shake3D flag picks the 3D or
 * the cine shaker. Skip, intro-finished and outro-finished events, and destruction of the
 * playable, stop and destroy any running shaker.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;

public class CineCameraShakerMixerBehaviour : PlayableBehaviour
{
    private TakeOffCineCameraShaker cineShaker;
    private Camera cameraCpt;


    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        int inputCount = playable.GetInputCount();
        float totalWeight = 0.0f;
        CineCameraShakerBehaviour activeInput = null;
        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);
            ScriptPlayable<CineCameraShakerBehaviour> inputPlayable = (ScriptPlayable<CineCameraShakerBehaviour>)playable.GetInput(i);
            // A clip counts as active only at almost full weight; if several qualify, the last one
            // wins.
            if (Vector2Extensions.IsAlmost(inputWeight, 1f))
            {
                activeInput = inputPlayable.GetBehaviour();
            }
            // Keeps the greatest weight, not the sum.
            totalWeight = Mathf.Max(totalWeight, inputWeight);
        }

        if (Application.isPlaying)
        {
            if (Vector2Extensions.IsAlmost(totalWeight, 1f))
            {
                // A new shaker is added only while no shaker reference is held, so it starts once
                // per fully weighted stretch.
                if (object.ReferenceEquals(cineShaker, null) && activeInput != null)
                {
                    if (!cameraCpt)
                    {
                        cameraCpt = playerData as Camera;
                    }

                    var target = cameraCpt.gameObject;

                    // For the camera named "Main Camera", the shaker goes on its parent.
                    if (cameraCpt.gameObject.name == "Main Camera")
                    {
                        target = target.transform.parent.gameObject;
                    }
                    cineShaker = activeInput.shake3D ? target.AddComponent<TakeOff3DCameraShaker>() : target.AddComponent<TakeOffCineCameraShaker>();
                    cineShaker.StartShake(activeInput.ShakeParameters);
                }
            }
            else
            {
                // Below full weight the shaker is stopped and destroyed, and the reference is
                // cleared so that the next full-weight clip starts a fresh one.
                if (cineShaker)
                {
                    cineShaker.Stop();
                    Object.Destroy(cineShaker);
                }
                cineShaker = null;
            }
        }
    }

    public override void OnGraphStop(Playable playable)
    {

    }

    public override void OnPlayableCreate(Playable playable)
    {
        base.OnPlayableCreate(playable);

        ELRENOR.GameEventSystem.Events.cinematicSkipped.AddListener(StopAndDestroy, this);
        ELRENOR.GameEventSystem.Events.introFinished.AddListener(StopAndDestroy, this);
        ELRENOR.GameEventSystem.Events.outroFinished.AddListener(StopAndDestroy, this);
    }

    public override void OnPlayableDestroy(Playable playable)
    {
        // Event listeners are removed first, then any running shaker is stopped and destroyed.
        ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
        StopAndDestroy();
    }

    void StopAndDestroy()
    {
        if (cineShaker)
        {
            cineShaker.Stop();
            Object.Destroy(cineShaker);
        }

    }

}
