/*
 * Preset holding how long each cocktail part must be held to fill.
 */
using UnityEngine;

public class CocktailFillMinigamePreset : MiniGamePreset
{
    public float CocktailPartFillTime;
}
