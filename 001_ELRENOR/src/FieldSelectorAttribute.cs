using UnityEngine;

/// <summary>
/// Marks the flags field whose value picks which SelectedField fields the inspector shows.
/// </summary>
public class FieldSelectorAttribute : PropertyAttribute
{
}
