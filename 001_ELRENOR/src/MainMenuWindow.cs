using ELRENOR;

/// <summary>
/// The main menu's window. While one is open PauseMenu counts the game as being in the main menu
/// and hides its level buttons.
/// </summary>
public class MainMenuWindow : PopupBaseWindow
{
}
