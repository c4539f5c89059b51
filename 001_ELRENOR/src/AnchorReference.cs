/*
 * Wraps an Anchor's list of AnchorPoints under a string id and a display color, and an implicit
 * conversion lets the reference stand in for its first point. The single-point properties read
 * point 0 and fall back to zero or null when the anchor is missing or empty. Modulo and the
 * nearest and farthest queries forward to the anchor and need it present. Add creates the anchor
 * on the first point.
 */
using System;
using UnityEngine;

[Serializable]
public class AnchorReference
{
    [SerializeField] public Anchor anchor;
    [SerializeField] public string id;
    [SerializeField] public Color color;

    public AnchorReference(string name)
    {
        id = name;
        color = DefaultColor;
    }


    public AnchorPoint this[int index] {
        get => anchor[index];
    }
    
    /// <summary>
    /// Bits 16-23, 8-15 and 0-7 of the id's hash give red, green and blue, each mapped into the
    /// range 0.25 to just under 1. A byte of 0 gives 0.25 and a byte of 255 gives about 0.997;
    /// alpha is fixed at 0.75.
    /// </summary>
    public Color DefaultColor {
        get
        {
            var hash = id.GetHashCode();
            return new Color(0.25f + 0.75f * ((hash & 0xFF0000) >> 16) / 256f,
                0.25f + 0.75f * ((hash & 0xFF00) >> 8) / 256f,
                0.25f + 0.75f * (hash & 0xFF) / 256f,
                0.75f);
        }
    }
    
    public static implicit operator AnchorPoint(AnchorReference reference)
    {
        return reference.anchor && reference.anchor.Count > 0 ? reference.anchor[0] : null;
    }
    
    public Vector2 ScreenOffset {
        get => anchor && anchor.Count > 0 ? anchor.points[0].ScreenOffset : Vector2.zero;
        set => ((AnchorPoint)this).ScreenOffset = value;
    }
    public Vector2 ScreenPosition => anchor && anchor.Count > 0 ? anchor.points[0].ScreenPosition : Vector2.zero;

    public Vector3 WorldPosition {
        get
        {
            // Logs the id and returns zero instead of throwing when there is no first point.
            if ((AnchorPoint)this == null)
            {
                Debug.LogErrorFormat("Error in anchor {0}", id);
                return Vector3.zero;
            }
            return ((AnchorPoint)this).WorldPosition;
        }
    }
    public Vector3 WorldDirection => ((AnchorPoint)this).WorldDirection;

    public int Length => anchor == null ? 0 : anchor.Count;
    public int maxCount => anchor == null ? 0 : anchor.maxCount;
    
    public int Count => anchor == null ? 0 : anchor.Count;

    // Returns one of this anchor's points modulo the total number of points (looping back)
    public AnchorPoint Modulo(int index)
    {
        // Example: with 3 points, index 7 gives point 1. The index must be non-negative and the
        // anchor non-empty; otherwise the remainder is negative or the integer division throws.
        return anchor[index % anchor.Count];
    }
    public  AnchorPoint NearestNavmeshPoint(CharacterBehaviour character)
    {
        return anchor.NearestNavmeshPoint(character);
    }
    public void Add(MonoBehaviour owner, AnchorPoint point, string fieldName)
    {
        if (anchor == null)
        {
            anchor = Anchor.Create(fieldName, this, owner);
            color = DefaultColor;
        }
        anchor.Add(point);
    }

    public AnchorPoint NearestWorldPoint(Vector3 position)
    {
        return anchor.NearestWorldPoint(position);
    }

    public AnchorPoint FarthestNavmeshPoint(CharacterBehaviour character)
    {
        return anchor.FarthestNavmeshPoint(character);
    }
    public override string ToString()
    {
        return string.Concat("W ", WorldPosition, " S ", ScreenPosition);
    }

}
