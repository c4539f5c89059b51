/*
 * Inspector attribute carrying a label, an icon name and whether the forward direction is shown.
 */
using UnityEngine;

public class AnchorPointAttribute : PropertyAttribute
{
    public string label;
    public string icon;

    public bool showForward = true;
        
    public AnchorPointAttribute(){}
}
