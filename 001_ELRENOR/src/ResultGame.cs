/*
 * Base asset for minigame results, each reporting its maximum mood gain.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.UI;

public abstract class ResultGame : ScriptableObject
{
	public abstract int GetMaxMoodGain();
}
