using UnityEngine;
using UnityEngine.UI;
using ELRENOR;
using ELRENOR.Factories;

/// <summary>
/// Empty base that ties the pets states to PhotoMinigamePetsWindow for BaseInit.
/// </summary>
internal abstract class PhotoMinigamePetsState : BaseMinigameState<PhotoMinigamePetsWindow>
{
}
