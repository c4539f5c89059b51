/*
 * Serialized behaviour for a look-at clip. It returns the point that a character should look
 * toward, and when scaleX is set it changes the character's transform instead.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CineLookAtBehaviour : PlayableBehaviour
{
    public CineLookAtClip.lookAtDirection direction;

    /// <summary>
    /// A nonzero scaleX sets the character's local x scale, resets its rotation and returns its own
    /// position. The transform direction returns one unit along Vector3.back from the character.
    /// Every other direction is resolved by CineLookAtClip.
    /// </summary>
    public Vector3 GetDirectionForCharacter (Character theCharacter)
    {
        currentCharacter = theCharacter;

        if (scaleX != 0)
        {
            Vector3 auxScale = currentCharacter.transform.localScale;
            currentCharacter.transform.localScale = new Vector3 (scaleX, auxScale.y, auxScale.z);
            theCharacter.transform.eulerAngles = Vector3.zero;

            return theCharacter.transform.position;
        }

        if (direction == CineLookAtClip.lookAtDirection.transform)
        {
            return theCharacter.transform.position + Vector3.back;
        }

        return CineLookAtClip.GetLookAtTargetForCharacter (theCharacter, direction);
    }


    private Character currentCharacter;
    public TimelineClip clip;
    /// <summary>
    /// A value of 0 turns the scale override off.
    /// </summary>
    public float scaleX;
    bool flipped = false;

    public override void OnGraphStart (Playable playable)
    {
    }
}
