using System;
using UnityEngine;

/// <summary>
/// Hint of a mini-game, sent with requestMinigameHint: its text and the world position it points at.
/// </summary>
[Serializable]
public class MinigameHintInfo
{
	public string HintText;
	[HideInInspector] public Vector3 Position;
}
