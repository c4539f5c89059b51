/*
 * Track mixer that does no blending. Each frame it gives the track's bound CharacterBehaviour to
 * every dialog behaviour that has none yet, because without one the behaviours show nothing.
 */
using UnityEngine;
using UnityEngine.Playables;

public class CinematicDialogMixerBehaviour : PlayableBehaviour
{
    CinematicDialogBehaviour lastActiveInput;
    
    public CinematicDialogMixerBehaviour() { }

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        int inputCount = playable.GetInputCount();

        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);

            ScriptPlayable<CinematicDialogBehaviour> inputPlayable =
                (ScriptPlayable<CinematicDialogBehaviour>)playable.GetInput(i);

            CinematicDialogBehaviour input = inputPlayable.GetBehaviour();
            
            if (input.characterBehaviour == null)
                input.characterBehaviour = playerData as CharacterBehaviour;
        }
    }
}
