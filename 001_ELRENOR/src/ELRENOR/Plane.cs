using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// The plane of the points p with normal·p + distanceToOrigin = 0; normal is a unit vector.
    /// </summary>
    public class Plane
    {
        public Vector3 normal;
        public float distanceToOrigin;
    }
}
