using System;

using UnityEngine;

using ELRENOR;

/// <summary>
/// Pickup attributes appending via PickableInspector editor.
/// </summary>
public class PickableAnimationAttribute : PropertyAttribute
{
    public readonly string[] tags;

    public PickableAnimationAttribute( string taglist )
    {
        // Split is on commas only, so spaces around the tags are kept.
        tags = taglist.Split( ',' );
    }

    public PickableAnimationAttribute()
    {
        tags = new string[0];
    }
}
