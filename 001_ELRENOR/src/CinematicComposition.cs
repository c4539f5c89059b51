/*
 * Serializable pair of compositions, one for levels and one for characters, plus a spacing between
 * locations that the inspector shows or hides through a condition method named in its attribute.
 */
using System;
using ELRENOR;
using UnityEngine;

[Serializable]
public class CinematicComposition
{
	public Composition levels;
	public Composition characters;

	[ConditionalHideFunction("ConditionnalHideHasSideLocations", true)]
	public int spacingBetweenLocations = 50;

	/// <summary>
	/// True when levels has at least one scene path; a null list counts as none.
	/// </summary>
	protected bool ConditionnalHideHasSideLocations()
	{
		return levels.scenePaths != null && levels.scenePaths.Count >= 1;
	}

	public CinematicComposition()
	{
		levels = new Composition();
		characters = new Composition();
	}
}
