using UnityEngine;

public static class RectExtensions
{
    /// <summary>
    /// Draws the rect's outline as debug lines, taking the rect in the local space of transform.
    /// </summary>
    public static void Draw(this Rect rect, Color color, Transform transform)
    {
        Vector3 a = transform.TransformPoint(new Vector3(rect.xMin, rect.yMin, 0f));
        Vector3 b = transform.TransformPoint(new Vector3(rect.xMax, rect.yMin, 0f));
        Vector3 c = transform.TransformPoint(new Vector3(rect.xMax, rect.yMax, 0f));
        Vector3 d = transform.TransformPoint(new Vector3(rect.xMin, rect.yMax, 0f));
        Debug.DrawLine(a, b, color);
        Debug.DrawLine(b, c, color);
        Debug.DrawLine(c, d, color);
        Debug.DrawLine(d, a, color);
    }
}
