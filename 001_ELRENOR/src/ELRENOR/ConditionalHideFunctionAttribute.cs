using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// Shows a field in the inspector only while the bool method conditionalSourceFunction of its
    /// owner returns true (always, when empty); hideInInspector hides it instead of greying it
    /// out.
    /// </summary>
    public class ConditionalHideFunctionAttribute : PropertyAttribute
    {
        public readonly string conditionalSourceFunction;
        public readonly bool hideInInspector;

        public ConditionalHideFunctionAttribute(string conditionalSourceFunction, bool hideInInspector = false)
        {
            this.conditionalSourceFunction = conditionalSourceFunction;
            this.hideInInspector = hideInInspector;
        }
    }
}
