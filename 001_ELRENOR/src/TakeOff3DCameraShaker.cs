/*
 * Applies shake as rotation. The first shake records the base Euler angles, and each LateUpdate
 * sets the rotation to base plus currentShake, then zeroes currentShake. StopShake restores the
 * base angles.
 */
using UnityEngine;

public class TakeOff3DCameraShaker : TakeOffCineCameraShaker
{
    private Vector3? baseRotation;

    public override void StartShake(ELRENOR.ShakeParameters shakeParameters)
    {
        Shake(shakeParameters);
    }

    protected void StopShake()
    {
        transformCached.eulerAngles = baseRotation.Value;
        base.StopShake();
    }

    private void Update()
    {
    }

    private void LateUpdate()
    {
        if (!baseRotation.HasValue)
            return;
        // Zeroing afterwards means a frame without a new shake contribution returns the camera to
        // its base angles.
        transformCached.eulerAngles = baseRotation.Value + currentShake;
        currentShake = Vector3.zero;
    }

    protected void Shake(ELRENOR.ShakeParameters parameters)
    {
        if (!parameters)
            parameters = defaultShake;
        
        if (!baseRotation.HasValue)
            baseRotation = transformCached.eulerAngles;

        StartCoroutine(ShakeCoroutine(parameters));
    }
}
