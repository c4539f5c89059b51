/*
 * Each frame, picks the input clip with the highest positive weight, passes that weight to the
 * bound character's cinematic animation output, and switches the character's animation only when
 * the chosen clip changes.
 */
using UnityEngine;
using UnityEngine.Playables;

public class PauseAnimationSetterMixerBehaviour : CharacterPlayableBehaviour
	{
		private PauseAnimationSetterBehaviour lastInputPlayed;
		private PauseAnimationSetterBehaviour inputToPlay;
		private bool wantsPreviewing;

        // Called every frame that the timeline is active //
		public override void ProcessFrame (Playable playable, FrameData info, object playerData)
		{
			base.ProcessFrame (playable, info, playerData);

			int inputCount = playable.GetInputCount ();
			// -1 is a sentinel meaning no input had a positive weight this frame, so the output
			// weight is left unchanged.
			float weight = -1;

			for (int i = 0; i < inputCount; i++)
			{
				float inputWeight = playable.GetInputWeight (i);
				ScriptPlayable<PauseAnimationSetterBehaviour> inputPlayable = (ScriptPlayable<PauseAnimationSetterBehaviour>)playable.GetInput (i);
				PauseAnimationSetterBehaviour input = inputPlayable.GetBehaviour ();

				// Uses strict greater-than, so on a tie the lower-index input wins. For weights
				// 0.3 and 0.7, input 1 is chosen with weight 0.7.
				if (inputWeight > 0 && inputWeight > weight)
				{
					inputToPlay = input;
					weight = inputWeight;
				}
			}

			if (weight >= 0 && characterBehaviour && characterBehaviour.Character)
			{
				characterBehaviour.Character.SetCineAnimationOutputWeight (weight);
			}

			// inputToPlay keeps its value across frames, so ChangeCinematicAnimation fires once
			// per switch, not every frame.
			if (inputToPlay != lastInputPlayed)
			{
				lastInputPlayed = inputToPlay;
				if (characterBehaviour != null && characterBehaviour.Character)
				{
					characterBehaviour.Character.ChangeCinematicAnimation (inputToPlay.clips, inputToPlay.options);
				}
			}
		}
	}
