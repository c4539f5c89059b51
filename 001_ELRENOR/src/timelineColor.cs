using System;
using UnityEngine;

/// <summary>
/// The colour the timeline editor gives to the dialog clips of one character.
/// </summary>
[Serializable]
public class timelineColor
{
    public string characterName;
    public Color color = Color.white;
}
