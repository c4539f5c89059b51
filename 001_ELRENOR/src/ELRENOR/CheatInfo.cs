using System.Reflection;

namespace ELRENOR
{
    /// <summary>
    /// A method marked with CheatFunction, as the cheat menu shows and calls it.
    /// </summary>
    public class CheatInfo
    {
        public readonly MethodInfo method;
        public readonly CheatFunctionAttribute attribute;
        readonly MethodInfo displayMethod;

        public CheatInfo(MethodInfo method, CheatFunctionAttribute attribute)
        {
            this.method = method;
            this.attribute = attribute;
            if (!string.IsNullOrEmpty(attribute.CustomMenuDisplay))
            {
                displayMethod = method.DeclaringType.GetMethod(attribute.CustomMenuDisplay,
                    BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new System.Type[0], null);
            }
        }

        public string Name
        {
            get { return method.Name; }
        }

        /// <summary>
        /// The button's text: the CustomMenuDisplay method's string, else the method's name.
        /// </summary>
        public string DisplayName
        {
            get { return displayMethod != null ? (string)displayMethod.Invoke(null, null) : method.Name; }
        }

        public ParameterInfo[] Parameters
        {
            get { return method.GetParameters(); }
        }
    }
}
