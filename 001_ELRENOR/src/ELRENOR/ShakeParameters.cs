using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// How a CameraShaker shakes: for how long, in seconds, and how far along each axis at the
    /// start. The shake fades out linearly.
    /// </summary>
    [CreateAssetMenu(menuName = "ELRENOR/Shake Parameters")]
    public class ShakeParameters : ScriptableObject
    {
        public float duration = 0.5f;
        public Vector3 amplitude = new Vector3(0.1f, 0.1f, 0f);
    }
}
