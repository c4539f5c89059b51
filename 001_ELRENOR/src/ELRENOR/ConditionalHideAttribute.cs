using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// Shows a field in the inspector only while the bool field conditionalSourceField is true;
    /// hideInInspector hides it instead of greying it out.
    /// </summary>
    public class ConditionalHideAttribute : PropertyAttribute
    {
        public readonly string conditionalSourceField;
        public readonly bool hideInInspector;

        public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector = false)
        {
            this.conditionalSourceField = conditionalSourceField;
            this.hideInInspector = hideInInspector;
        }
    }
}
