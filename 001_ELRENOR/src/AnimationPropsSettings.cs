/*
 * Holds the settings for one prop placed in a character's hand during an animation: which prefab
 * to use, whether an existing scene instance is reused, when the prop appears and is released, and
 * which hand, scale and rotation it gets. [System.Serializable] lets Unity store the struct inside
 * other serialized objects and edit it in the inspector, where the tooltips show.
 */
using JetBrains.Annotations;
using UnityEngine;

[System.Serializable]
public struct AnimationPropsSettings
{
	/// <summary>
	/// NotNull is a JetBrains analysis hint only, so nothing at runtime stops a null prefab.
	/// </summary>
	[Tooltip("Object prefab to put in character's hand\n" +
	         "Will be instantiated if needed.")]
	[NotNull]
	[SerializeField]
	public GameObject propPrefab;

	[Tooltip("Don't create a new instance, there should have one free to pickup already created in the scene.\n")]
	[SerializeField]
	public bool pickupExistingOne;

	[Tooltip("Make the instance carried by the character not pickable by another.")]
	[SerializeField]
	public bool lockOnCharacter;

	[Tooltip(
		"Don't just pickup any instance in the seen, as the character should already carry the correct instance from a previous animation.")]
	[SerializeField]
	public bool characterShouldHaveIt;

	[Tooltip("Don't remove the instance from the scene at release time\n" +
	         "if releasePropAtEnd is true, It'll remain at its current position\n" +
	         "otherwise it'll remain in character's hand.")]
	[SerializeField]
	public bool keepInSceneAfterRelease;

	[Tooltip("Detach the instance from character at the end of animation (if propHideTime is 0)")]
	[SerializeField]
	public bool releasePropAtEnd;

	/// <summary>
	/// As ints, both times take only whole numbers, and both default to 0.
	/// </summary>
	[Tooltip("Wait that duration before poping the instance up")]
	[SerializeField]
	public int propShowTime;

	[Tooltip("Release the instance after that duration (from animation start)")]
	[SerializeField]
	public int propReleaseTime;

	[Tooltip("Put in character's right or left hand")]
	[SerializeField]
	public bool rightHand;

	/// <summary>
	/// Struct fields default to zero, so an unset scale is (0,0,0).
	/// </summary>
	[Tooltip("Size of the prop in character's hand")]
	[SerializeField]
	public Vector3 propScale;

	[Tooltip("Rotation of the prop in character's hand")]
	[SerializeField]
	public Vector3 propRotation;

	/// <summary>
	/// This is the only field with no tooltip or SerializeField, but Unity still serializes it
	/// because it is public.
	/// </summary>
	public string id;
}
