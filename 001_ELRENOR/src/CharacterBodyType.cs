using UnityEngine;

/// <summary>
/// Allows for different animation controllers.
/// Create one of these for each unique set of animations, and provide it to the character.
/// </summary>
public class CharacterBodyType : ScriptableObject
{
    /// <summary>
    /// The controller this body type hands to the character. Nothing here requires it to be set.
    /// </summary>
    [SerializeField]
    public RuntimeAnimatorController animationController;
}
