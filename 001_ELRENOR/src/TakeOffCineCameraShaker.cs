/*
 * Exposes public StartShake and Stop methods that forward to inherited shake calls.
 */
using ELRENOR;

public class TakeOffCineCameraShaker : CameraShaker
{
    public virtual void StartShake(ShakeParameters shakeParameters)
    {
        Shake(shakeParameters);
    }

    public void Stop()
    {
        StopShake();
    }
}
