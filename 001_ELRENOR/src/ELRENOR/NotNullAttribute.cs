using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// Marks a reference field that must be set, with the message to give when it is not.
    /// </summary>
    public class NotNullAttribute : PropertyAttribute
    {
        public readonly string message;

        public NotNullAttribute(string message = null)
        {
            this.message = message;
        }
    }
}
