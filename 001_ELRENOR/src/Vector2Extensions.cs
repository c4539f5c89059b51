using UnityEngine;

public static class Vector2Extensions
{
    const float Tolerance = 0.001f;

    /// <summary>
    /// True when a and b differ by less than 0.001.
    /// </summary>
    public static bool IsAlmost(float a, float b)
    {
        return Mathf.Abs(a - b) < Tolerance;
    }

    /// <summary>
    /// True when the value is within 0.001 of zero.
    /// </summary>
    public static bool IsZero(this float value)
    {
        return IsAlmost(value, 0f);
    }

    /// <summary>
    /// The vector as a point in the XY plane at depth z: (x, y, z).
    /// </summary>
    public static Vector3 ToXY(this Vector2 vector, float z)
    {
        return new Vector3(vector.x, vector.y, z);
    }
}
