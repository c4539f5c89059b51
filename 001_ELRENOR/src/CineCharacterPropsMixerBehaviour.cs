/*
 * Mixes a timeline track bound to a CharacterBehaviour. Each frame it finds the clip input at full
 * weight and keeps that clip's prop prefabs instantiated under the character's left and right hand
 * transforms, destroying them when no input is at full weight or the clip lists no props.
 * Instances and the prefabs they came from are cached per hand, so a prop is respawned only when
 * the requested prefab changes or its instance is gone. A cinematic skip or a destroy-props event
 * clears both props and stops all further processing for this playable.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class CineCharacterPropsMixerBehaviour : PlayableBehaviour
{
    GameObject _currentLeftHandProp;
    GameObject _currentRightHandProp;
    GameObject _currentLeftHandPrefab;
    GameObject _currentRightHandPrefab;
    /// <summary>
    /// Set by DestroyAllProps and never cleared, so after it ProcessFrame does nothing for the rest
    /// of this playable's life.
    /// </summary>
    bool destroyed;
    
    public override void OnPlayableCreate(Playable playable)
    {
        base.OnPlayableCreate(playable);
        GameEventSystem.Events.cinematicSkipped.AddListener(DestroyAllProps, this);
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.destroyTimelineProps.AddListener(DestroyAllProps);
        }
    }

    public override void OnPlayableDestroy(Playable playable)
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        if(destroyed)
            return;
        
        CharacterBehaviour characterBehaviour = playerData as CharacterBehaviour;
        if (!characterBehaviour)
            return;

        int inputCount = playable.GetInputCount();
        CineCharacterPropsBehaviour currentInput = null;
        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);
            ScriptPlayable<CineCharacterPropsBehaviour> inputPlayable = (ScriptPlayable<CineCharacterPropsBehaviour>)playable.GetInput(i);
            CineCharacterPropsBehaviour input = inputPlayable.GetBehaviour();
            // Only an exact weight of 1 counts: during a crossfade such as 0.4 and 0.6 no input
            // qualifies and the props are destroyed at the end. If several inputs are at 1, the
            // last one wins.
            if (inputWeight == 1f)
                currentInput = input;
        }

        if (currentInput != null)
        {
            // Clears the instances but keeps the cached prefabs, so a later clip with the same
            // prefab still respawns it through the missing-instance check.
            if (currentInput.leftHandProp == null && currentInput.rightHandProp == null)
            {
                if (_currentLeftHandProp)
                {
                    Object.DestroyImmediate(_currentLeftHandProp);
                }
                if (_currentRightHandProp)
                {
                    Object.DestroyImmediate(_currentRightHandProp);
                }
                return;
            }
            
            // A hand's prop is spawned once and kept while clips still request the same one.
            if (currentInput.leftHandProp != _currentLeftHandPrefab || !_currentLeftHandProp)
            {
                if (_currentLeftHandProp)
                    Object.DestroyImmediate(_currentLeftHandProp);
                _currentLeftHandPrefab = currentInput.leftHandProp;
                // A null prefab leaves this hand empty; the block then reruns each frame without
                // effect, because the instance stays missing.
                if (currentInput.leftHandProp)
                    _currentLeftHandProp = Object.Instantiate(currentInput.leftHandProp, characterBehaviour.Character.leftHand);
            }
            if (currentInput.rightHandProp != _currentRightHandPrefab || !_currentRightHandProp)
            {
                if (_currentRightHandProp)
                    Object.DestroyImmediate(_currentRightHandProp);
                _currentRightHandPrefab = currentInput.rightHandProp;
                if (currentInput.rightHandProp)
                    _currentRightHandProp = Object.Instantiate(currentInput.rightHandProp, characterBehaviour.Character.rightHand);
            }
            return;
        }
        
        if (_currentLeftHandProp)
        {
            Object.DestroyImmediate(_currentLeftHandProp);
        }
        if (_currentRightHandProp)
        {
            Object.DestroyImmediate(_currentRightHandProp);
        }
    }
    
    void DestroyAllProps()
    {
        destroyed = true;
        if (_currentLeftHandProp)
        {
            Object.DestroyImmediate(_currentLeftHandProp);
        }
        if (_currentRightHandProp)
        {
            Object.DestroyImmediate(_currentRightHandProp);
        }
    }
}
