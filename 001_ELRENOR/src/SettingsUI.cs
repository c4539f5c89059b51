/*
 * An empty SubMenuBaseWindow subclass; all its behaviour comes from BaseWindow.
 */
using UnityEngine;
using ELRENOR;

public class SettingsUI : SubMenuBaseWindow
{

}
