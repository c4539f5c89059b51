/*
 * Preset for the picture-strip puzzle: the pictures plus Divisions, the number of horizontal
 * strips.
 */
using UnityEngine;

public class SnapgramMinigamePreset : MiniGamePreset
{
    public Sprite UneditedPicture;
    public Sprite EditedPicture;
    public int Divisions = 4;
}
