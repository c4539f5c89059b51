/*
 * An empty BaseWindow subclass, used by SideMenuUI as the common type for detail windows.
 */
using UnityEngine;
using ELRENOR;

public class SubMenuBaseWindow : BaseWindow
{
}
