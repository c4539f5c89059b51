/*
 * Base ScriptableObject for services, holding timing, animation, constraint and heart-point
 * settings. Subclasses supply the balloon sprite, the mood gain cap and level availability.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public abstract class Service : ScriptableObject
{
	public int quickServiceTime;
	public bool IsAutomatic;
	public bool BigBarBalloon;

	[Space(6)]
	[FormerlySerializedAs("customerTimedAnimation")]
    public TimedAnimation customerWorkAnimation;
    public TimedAnimation customerReceiveAnimation;

	public CustomerConstraint requiredConstraint;
	
	public abstract Sprite GetBalloonSprite();
	public abstract int GetMaxMoodGain();
	public abstract bool CanBeProvidedInLevel(LevelBalancing levelBalancing);
    internal List<Sprite> MultiSprites = new List<Sprite>();
    
    public float heartPointMultiplier = 1;

    /// <summary>
    /// Gives the concrete type name, a space, then the asset name.
    /// </summary>
    public override string ToString()
	{
		return GetType().Name + " " + name;
	}
}
