/*
 * Holds a facing direction and scaleX for a Timeline clip and copies them into each
 * CineLookAtBehaviour it creates. It also offers static helpers that turn a compass value into an
 * offset on the XZ plane and add that offset to a character's position to get a world point to
 * look at. Because the clip reports blending, overlapping clips get weights, and the look-at mixer
 * uses those weights to average their directions.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;

[Serializable]
public class CineLookAtClip : CharacterClip
{
    public enum lookAtDirection
    {
        north,
        northEast,
        east,
        southEast,
        south,
        southWest,
        west,
        northWest,
        angle,
        transform
    }
    
    [HideInInspector]
    public lookAtDirection direction;
    public float scaleX;

    CineLookAtBehaviour template = new CineLookAtBehaviour();

    /// <summary>
    /// Blending lets clips overlap and cross-fade, and the mixer divides the weighted sum of clip
    /// directions by the total weight.
    /// </summary>
    public override ClipCaps clipCaps => ClipCaps.Blending;
    
    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        // The clip's current direction and scaleX are written onto the new behaviour after it is
        // created from the template.
        var playable = ScriptPlayable<CineLookAtBehaviour>.Create(graph, template);
        var behaviour = playable.GetBehaviour();
        behaviour.direction = direction;
        behaviour.scaleX = scaleX;
        return playable;
    }

    /// <summary>
    /// Takes in a world direction on the isometric plane and gives you their world position plus this 
    /// will lookAt your desired direction
    /// </summary>
    /// <param name="theCharacter" type="Character"></param>
    /// <param name="direction" type="lookAtDirection"></param>
    public static Vector3 GetLookAtTargetForCharacter(Character theCharacter, lookAtDirection direction)
    {
        // A null character yields Vector3.zero, the world origin, after the warning is logged.
        if (theCharacter == null)
        {
            Debug.LogWarning("Character may be null in LookAt track");
            return Vector3.zero;
        }
        
        Vector3 offset = GetNormalizedVector(direction);
        
        // Example: a character at (2, 0, 3) facing east gives (3, 0, 3), and facing northEast
        // gives (2.5, 0, 3.5).
        return theCharacter.transform.position + offset;
    }

    public static Vector3 GetNormalizedVector(lookAtDirection direction)
    {
        // North is +Z and east is +X, and each diagonal averages two axes, so northEast is (0.5,
        // 0, 0.5). The transform value and any unlisted value give Vector3.zero.
        switch (direction)
        {
            case lookAtDirection.north:
                return Vector3.forward;
                
            case lookAtDirection.northEast:
                return (Vector3.forward + Vector3.right) / 2f;
                
            case lookAtDirection.east:
                return Vector3.right;
                
            case lookAtDirection.southEast:
                return (Vector3.back + Vector3.right) / 2f;
                
            case lookAtDirection.south:
                return Vector3.back;
                
            case lookAtDirection.southWest:
                return (Vector3.back + Vector3.left) / 2f; 
                
            case lookAtDirection.west:
                return Vector3.left;

            case lookAtDirection.northWest:
                return (Vector3.left + Vector3.forward) / 2f;
            
            case lookAtDirection.angle:
                var angle = 0f;
                return new Vector3(0, Mathf.Sin(Mathf.Deg2Rad * angle), Mathf.Cos(Mathf.Deg2Rad * angle));

            default:
                return Vector3.zero;
        }    
    }
}
