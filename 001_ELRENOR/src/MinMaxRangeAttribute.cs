using UnityEngine;

/// <summary>
/// Bounds of the slider the inspector draws for a MinMaxRange field.
/// </summary>
public class MinMaxRangeAttribute : PropertyAttribute
{
    public readonly float minLimit;
    public readonly float maxLimit;

    public MinMaxRangeAttribute(float minLimit, float maxLimit)
    {
        this.minLimit = minLimit;
        this.maxLimit = maxLimit;
    }
}
