/*
 * Abstract base for pet photo minigame states, typed to PhotoMinigamePetsWindow.
 */
using UnityEngine;
using UnityEngine.UI;
using ELRENOR;

internal abstract class PhotoMinigamePetsState : BaseMinigameState<PhotoMinigamePetsWindow>
{
}
