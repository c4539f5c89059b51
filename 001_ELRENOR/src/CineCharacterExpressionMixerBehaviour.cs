/*
 * Blends the facial expressions of a track's clips onto the bound character on each frame.
 * ProcessFrame gathers every input that has positive weight, along with its target expression and
 * a start expression saved the first time the input is weighted. It then chooses by count: with
 * none it clears the expression, with one it lerps from the start expression, and with two it
 * lerps between the targets. Outside play mode the result is written straight to the head skinned
 * mesh; in play mode it goes through the character's current expression. Skipping a cinematic also
 * clears the expression.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;

public class CineCharacterExpressionMixerBehaviour : CharacterPlayableBehaviour
{
    /// <summary>
    /// Reused each frame to hold the weighted inputs. It is created in OnGraphStart, so
    /// ProcessFrame must not run before the graph starts.
    /// </summary>
    private List<WeightFacial> weights;

    public override void OnGraphStart (Playable playable)
    {
        base.OnGraphStart (playable);
        // The capacity is set to the input count because the list never holds more entries than
        // there are inputs.
        weights = new List<WeightFacial> (playable.GetInputCount ());
    }

    public override void OnPlayableCreate (Playable playable)
    {
        // Registered under this behaviour, which is the same key OnPlayableDestroy passes when it
        // unregisters.
        GameEventSystem.Events.cinematicSkipped.AddListener (ClearCurrentFacialExpression, this);
        base.OnPlayableCreate (playable);
    }

    public override void OnPlayableDestroy (Playable playable)
    {
        GameEventSystem.UnregisterFromAllEvents (this);
        base.OnPlayableDestroy (playable);
    }

    public override void ProcessFrame (Playable playable, FrameData info, object playerData)
    {
        base.ProcessFrame (playable, info, playerData);

        // With no bound character there is nothing to drive, and the weights list is left as it
        // was on the last frame.
        if (!characterBehaviour)
        {
            return;
        }

        int inputCount = playable.GetInputCount ();
        // Cleared each frame so that only the current frame's weighted inputs are counted.
        weights.Clear ();
        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight (i);
            ScriptPlayable<CineCharacterExpressionBehaviour> inputPlayable =
                (ScriptPlayable<CineCharacterExpressionBehaviour>) playable.GetInput (i);
            CineCharacterExpressionBehaviour input = inputPlayable.GetBehaviour ();

            // Inputs with zero weight are left out, so any entry that reaches the list has a
            // weight above 0.
            if (inputWeight > 0f)
            {
                FacialExpression.Settings facialSettings = input.facialExpression
                    ? input.facialExpression.settings
                    : null;
                // A weighted clip with no expression asset clears the character and returns at
                // once. Inputs after it are not read, and no blend is applied on that frame.
                if (facialSettings == null)
                {
                    characterBehaviour.Character.ClearCurrentFacialExpression ();
                    return;
                }

                // The start expression is captured once and stored on the input behaviour. Later
                // frames then lerp from the same fixed pose rather than from the result of the
                // previous frame. If the character has no current expression, the start is read
                // from the skinned mesh.
                if (input.fromExpression == null)
                {
                    input.fromExpression = characterBehaviour.Character.GetCurrentFacialExpressionSettings ();
                    if (input.fromExpression == null)
                    {
                        input.fromExpression =
                            characterBehaviour.Character.GenerateFacialExpressionSettingsFromSkinnedMesh ();
                    }
                }


                weights.Add (new WeightFacial ()
                {
                    weight = inputWeight,
                    expression = facialSettings,
                    from = input.fromExpression
                });
            }
        }

        // The blend is chosen by how many inputs are weighted.
        switch (weights.Count)
        {
            case 0:
                // In edit mode a newly constructed Settings is applied to the head mesh, so the
                // preview does not keep the last blended pose.
                if (!Application.isPlaying)
                {
                    var facialExpression = new FacialExpression.Settings ();
                    facialExpression.ApplyToSkinnedMesh (characterBehaviour.Character
                        .GetHeadSkinnedMeshRenderer ());
                }

                characterBehaviour.Character.ClearCurrentFacialExpression ();
                break;
            // A single clip lerps from its own start expression to its target by the clip weight.
            // For example, a weight of 0.5 lands halfway.
            case 1:
                var facial = FacialExpression.Settings.Lerp (weights [0].from,
                    weights [0].expression,
                    weights [0].weight);
                if (!Application.isPlaying)
                {
                    facial.ApplyToSkinnedMesh (characterBehaviour.Character
                        .GetHeadSkinnedMeshRenderer ());
                }
                else
                {
                    characterBehaviour.Character.SetCurrentFacialExpressionSettings (facial);
                }

                break;
            case 2:
            default:
                // Only the first two entries are blended. Any further ones are reported and
                // ignored.
                if (weights.Count > 2)
                {
                    Debug.LogError ("More than two expressions to blend on character " + characterBehaviour.Character.name);
                }

                // The start expressions are not used here, only the two targets. For example,
                // weights 0.25 and 0.75 give a fraction of 0.75/(0.25+0.75) = 0.75, which is
                // mostly the second target. Both weights are above 0, so the sum is never 0.
                float weight0 = weights [0].weight;
                float weight1 = weights [1].weight;
                // fraction to lerp between the two weights: w1/(w0+w1)
                float weightFraction = weight1 / (weight0 + weight1);

                // lerp between the expressions
                FacialExpression.Settings facialFinal =
                    FacialExpression.Settings.Lerp (weights [0].expression, weights [1].expression,
                        weightFraction);
                if (!Application.isPlaying)
                {
                    facialFinal.ApplyToSkinnedMesh (characterBehaviour.Character
                        .GetHeadSkinnedMeshRenderer ());
                }
                else
                {
                    characterBehaviour.Character.SetCurrentFacialExpressionSettings (facialFinal);
                }

                break;
        }
    }

    /// <summary>
    /// Skip handler. It checks for the behaviour and for the character, because a skip can arrive
    /// when no character is bound.
    /// </summary>
    void ClearCurrentFacialExpression ()
    {
        if (characterBehaviour == null)
        {
            return;
        }

        if (characterBehaviour.Character)
        {
            characterBehaviour.Character.ClearCurrentFacialExpression ();
        }
    }

    /// <summary>
    /// One weighted input: its weight, its start expression and its target expression.
    /// </summary>
    struct WeightFacial
    {
        public float weight;
        public FacialExpression.Settings from;
        public FacialExpression.Settings expression;
    }
}
