using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// Marks a string field that holds a localization key, not a text to show.
    /// </summary>
    public class LocalizedTextAttribute : PropertyAttribute
    {
    }
}
