using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What one character does during a dialog step: its cinematic clips with their options, how long
/// its mouth moves, and the facial expression it blends to (none goes back to its default one).
/// </summary>
[Serializable]
public class DialogAnimation
{
    public string Character;
    public List<AnimationClip> Clips = new List<AnimationClip>();
    public List<CineAnimClipInfo> AnimClipOptions = new List<CineAnimClipInfo>();
    [Tooltip("in milliseconds.")]
    public int MouthMoves;
    public FacialExpression FacialExpressions;
}
