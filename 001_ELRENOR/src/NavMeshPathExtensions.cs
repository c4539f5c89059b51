using UnityEngine;
using UnityEngine.AI;

public static class NavMeshPathExtensions
{
    /// <summary>
    /// The distance walked from start along the path's corners: from start to the first corner,
    /// then from corner to corner. A path without corners is 0 long.
    /// </summary>
    public static float GetLength(this NavMeshPath path, Vector3 start)
    {
        float length = 0f;
        Vector3 previous = start;
        foreach (Vector3 corner in path.corners)
        {
            length += Vector3.Distance(previous, corner);
            previous = corner;
        }
        return length;
    }
}
