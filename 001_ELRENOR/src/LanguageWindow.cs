using ELRENOR;

/// <summary>
/// The window where the player picks the game's language; its choices are set on the prefab.
/// </summary>
public class LanguageWindow : PopupBaseWindow
{
}
