using UnityEngine;

/// <summary>
/// Catmull-Rom spline segment.
/// </summary>
public static class CatmullRom
{
    /// <summary>
    /// The point at t (0 to 1) on the curve from p1 (t = 0) to p2 (t = 1); p0 and p3 are the
    /// control points before and after, which bend the curve.
    /// </summary>
    public static Vector3 Get(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float t2 = t * t;
        float t3 = t2 * t;
        return 0.5f * (2f * p1
                       + (p2 - p0) * t
                       + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2
                       + (3f * p1 - p0 - 3f * p2 + p3) * t3);
    }
}
