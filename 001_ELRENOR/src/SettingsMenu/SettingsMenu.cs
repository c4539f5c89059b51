using ELRENOR;

namespace SettingsMenu
{
    /// <summary>
    /// The settings window; its controls are set on the prefab.
    /// </summary>
    public class SettingsMenu : PopupBaseWindow
    {
    }
}
