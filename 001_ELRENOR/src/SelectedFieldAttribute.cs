using UnityEngine;

/// <summary>
/// Shows a field in the inspector only while the FieldSelector field of its object has a flag in
/// common with selectedMask; -1 has every flag, so the field always shows.
/// </summary>
public class SelectedFieldAttribute : PropertyAttribute
{
    public readonly int selectedMask;

    public SelectedFieldAttribute(int selectedMask)
    {
        this.selectedMask = selectedMask;
    }
}
