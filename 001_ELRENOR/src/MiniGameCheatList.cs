/*
 * ScriptableObject singleton holding an array of MiniGame references.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MiniGameCheatList : ScriptableObjectSingleton<MiniGameCheatList>
{
	public MiniGame[] games;
}
