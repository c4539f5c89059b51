/*
 * A poolable wrapper that plays every child ParticleSystem on spawn and stops them on despawn.
 * Start calls OnDespawn, so a freshly created instance stays silent until it is spawned. The
 * particle array is gathered on first access and reused after that.
 */
using ELRENOR;
using UnityEngine;

public class ParticleVFX : AutoDespawnPoolableMono
{
    private ParticleSystem[] _particles;

    public ParticleSystem[] Particles
    {
        get
        {
            if (_particles == null)
            {
                _particles = GetComponentsInChildren<ParticleSystem>();
            }

            if (_particles == null)
            {
                _particles = new ParticleSystem[1];
                _particles[0] = GetComponent<ParticleSystem>();
            }
            
            return _particles;
        }
    }

    public void Start()
    {
        OnDespawn();
    }

    public override void OnSpawn()
    {
        for (int i = 0; i < Particles.Length; i++)
        {
            Particles[i].Play();
        }
    }

    public override void OnDespawn()
    {
        for (int i = 0; i < Particles.Length; i++)
        {
            Particles[i].Stop();
        }
    }
}
