using System.Collections;
using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// Shakes its object around the position it had when the first shake began. Every running
    /// shake adds its offset to currentShake each frame; Update moves the object by the sum and
    /// clears it.
    /// </summary>
    public class CameraShaker : ELRENORMono
    {
        [SerializeField]
        protected ShakeParameters defaultShake;

        protected Vector3 currentShake;

        private Vector3 basePosition;
        private int runningShakes;

        /// <summary>
        /// Null parameters shake with defaultShake.
        /// </summary>
        protected void Shake(ShakeParameters parameters)
        {
            if (!parameters)
                parameters = defaultShake;

            if (runningShakes == 0)
                basePosition = transformCached.localPosition;

            StartCoroutine(CountedShake(parameters));
        }

        private IEnumerator CountedShake(ShakeParameters parameters)
        {
            runningShakes++;
            yield return ShakeCoroutine(parameters);
            runningShakes--;
            if (runningShakes == 0)
                transformCached.localPosition = basePosition;
        }

        protected IEnumerator ShakeCoroutine(ShakeParameters parameters)
        {
            float time = 0f;
            while (time < parameters.duration)
            {
                float strength = 1f - time / parameters.duration;
                currentShake += new Vector3(
                    parameters.amplitude.x * Random.Range(-1f, 1f),
                    parameters.amplitude.y * Random.Range(-1f, 1f),
                    parameters.amplitude.z * Random.Range(-1f, 1f)) * strength;
                yield return null;
                time += Time.deltaTime;
            }
        }

        /// <summary>
        /// Stops every shake and puts the object back.
        /// </summary>
        protected void StopShake()
        {
            StopAllCoroutines();
            currentShake = Vector3.zero;
            if (runningShakes > 0)
                transformCached.localPosition = basePosition;
            runningShakes = 0;
        }

        private void Update()
        {
            if (runningShakes == 0)
                return;
            transformCached.localPosition = basePosition + currentShake;
            currentShake = Vector3.zero;
        }
    }
}
