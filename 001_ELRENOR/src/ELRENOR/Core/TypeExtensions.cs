using System;

namespace ELRENOR.Core
{
    public static class TypeExtensions
    {
        /// <summary>
        /// True when the type is baseType or derives from it (or implements it, for an interface):
        /// a UI_Blocker derives from UI_Blocker and from PopupBaseWindow.
        /// </summary>
        public static bool DerivesFrom(this Type type, Type baseType)
        {
            return baseType.IsAssignableFrom(type);
        }
    }
}
