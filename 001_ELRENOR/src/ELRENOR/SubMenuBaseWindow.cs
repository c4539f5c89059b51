/*
 * Concrete BaseWindow for submenus that adds no behaviour of its own.
 */
using UnityEngine;

namespace ELRENOR
{
    public class SubMenuBaseWindow : BaseWindow
    {
    }
}
