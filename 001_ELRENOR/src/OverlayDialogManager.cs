using System.Collections.Generic;
using ELRENOR;

/// <summary>
/// Keeps the characters of the overlay dialog scenes that are loaded, in the order their scenes
/// were loaded. Each OverlayDialogCharacterScene adds itself when enabled and removes itself when
/// its scene is unloaded.
/// </summary>
public class OverlayDialogManager : AutoSingleton<OverlayDialogManager>
{
    public List<OverlayDialogCharacterScene> CurrentCharacters = new List<OverlayDialogCharacterScene>();
}
