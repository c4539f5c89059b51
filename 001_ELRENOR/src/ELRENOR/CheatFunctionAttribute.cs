using System;

namespace ELRENOR
{
    /// <summary>
    /// Puts a static method in the cheat menu, under category. closeMenu hides the menu once the
    /// method has run. CustomMenuDisplay names a static method of the same class whose string
    /// replaces the method's name on its button.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CheatFunctionAttribute : Attribute
    {
        public readonly CheatCategory category;
        public readonly bool closeMenu;

        public string CustomMenuDisplay { get; set; }

        public CheatFunctionAttribute(CheatCategory category, bool closeMenu = false)
        {
            this.category = category;
            this.closeMenu = closeMenu;
        }
    }
}
