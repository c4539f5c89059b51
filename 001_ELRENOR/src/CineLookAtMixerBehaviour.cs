using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Mixer for the look-at track: it averages the weighted directions of the active clips and applies
/// the result to the bound character.
/// </summary>
public class CineLookAtMixerBehaviour : CharacterPlayableBehaviour
{
    private Playable thePlayable;
    private double previousDirectorTime;
    private PlayableDirector _director;

    public override void OnPlayableCreate(Playable playable)
    {
        base.OnPlayableCreate(playable);
        thePlayable = playable;
    }

    public PlayableDirector Director
    {
        get
        {
            if (_director)
                return _director;

            // Takes the first PlayableDirector found in the scene and caches it; with several
            // directors present, this may not be the one driving this graph.
            return _director = UnityEngine.Object.FindObjectOfType<PlayableDirector>();
        }
    }


    // NOTE: This function is called at runtime and edit time.  Keep that in mind when setting the values of properties.
    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        int inputCount = playable.GetInputCount();
        Vector3 blendedDirection = Vector3.zero;
        float totalWeight = 0f;

        var characterBehaviour = playerData as CharacterBehaviour;
        
        // Without a bound CharacterBehaviour there is nothing to turn, so the frame is skipped.
        if (!characterBehaviour) return;
        
        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);
            // A clip that is not playing neither turns nor flips the character.
            if (inputWeight == 0f) continue;
            ScriptPlayable<CineLookAtBehaviour> inputPlayable = (ScriptPlayable<CineLookAtBehaviour>)playable.GetInput(i);
            CineLookAtBehaviour input = inputPlayable.GetBehaviour();
            
            blendedDirection += input.GetDirectionForCharacter(characterBehaviour.Character) * inputWeight;

            totalWeight += inputWeight;
        }

        // Dividing by the total weight keeps the average correct while clips fade in or out; at
        // zero weight it is skipped to avoid dividing by zero.
        if (!Mathf.Approximately(totalWeight, 0f))
        {
            blendedDirection /= totalWeight;
            
            characterBehaviour.SetLookAt(blendedDirection);
        }
        //Special case where no LookAt clips inbetween 
        else
        {
            // If the director time went backwards since the last frame, the timeline was scrubbed,
            // so the facing is restored from the last clip that ended before the playhead.
            if (previousDirectorTime > Director.time)//editor timeline scrubbing -> look for lookat clip with biggest time that is smaller than current time
            {
                FindPreviousClipLookAt(playable, info, playerData);
            }

            // Stored only on frames with no active clip, so the rewind check compares against the
            // last gap frame.
            previousDirectorTime = Director.time;
        }
    }

    private Vector3 FindPreviousClipLookAt(Playable playable, FrameData info, object playerData)
    {
        int inputCount = playable.GetInputCount();
        double PreviousClipTime=0;
        float totalWeight = 0f;
        Vector3 direction = Vector3.zero;
        for (int i = 0; i < inputCount; i++)
        {
            totalWeight += playable.GetInputWeight(i);
            ScriptPlayable<CineLookAtBehaviour> inputPlayable = (ScriptPlayable<CineLookAtBehaviour>)thePlayable.GetInput(i);
            CineLookAtBehaviour input = inputPlayable.GetBehaviour();


            // Keeps the clip whose end is latest but still before the current director time.
            if(input.clip.start + input.clip.duration>PreviousClipTime&&input.clip.start + input.clip.duration<Director.time) { 
                PreviousClipTime = input.clip.start + input.clip.duration;
                direction = input.GetDirectionForCharacter((playerData as CharacterBehaviour).Character);
            }
        }

        // The direction is applied only when no clip is active and some clip ended after time
        // zero; the return value is always zero and is ignored by the caller.
        if (totalWeight.IsZero() && PreviousClipTime > double.Epsilon) { 
           (playerData as CharacterBehaviour).SetLookAt(direction);
        }

        return Vector3.zero;
    }
    //Troubleshooting: CONSIDER THE 3 STAGES: CLIP(FOR EDITING BEHAVIOUR VARIABLES), BEHAVIOUR(FOR MIXER), MIXER
    //Everytime you see something here, be VERY CAREFUL that you change the corresponding places in the OTHER stages.
}
