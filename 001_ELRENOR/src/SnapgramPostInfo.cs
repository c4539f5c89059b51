using System;
using UnityEngine;

/// <summary>
/// A Snapgram post: the picture that the level's story or photo mini-game unlocks.
/// </summary>
[Serializable]
public class SnapgramPostInfo
{
    public LevelBalancing Level;
    public Sprite Picture;

    public bool Unlocked { get; set; }
}
