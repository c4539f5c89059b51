using ELRENOR;

/// <summary>
/// The window showing the player's profile; its content is set on the prefab.
/// </summary>
public class ProfileWindow : PopupBaseWindow
{
}
