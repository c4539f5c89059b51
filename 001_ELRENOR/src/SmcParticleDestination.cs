using UnityEngine;

/// <summary>
/// Payload of SmcParticleSpawn: world positions an SMC particle flies from and to.
/// </summary>
public class SmcParticleDestination
{
    public Vector3 From;
    public Vector3 To;
}
