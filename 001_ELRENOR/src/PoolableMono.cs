using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base class for pooled MonoBehaviours.
/// Awake() Start() are used by the game already from ELRENORMono / and local game logic
/// So: if you want to use that - hook into 'OnSpawn' and 'OnDespawn'
/// also use 'PoolUpdate' instead of Update().
/// </summary>
public class PoolableMono : ELRENOR.ELRENORMono
{
    /// <summary>
    /// This will be access as soon as put into existence
    /// via Spawn();
    /// </summary>
    public virtual void OnSpawn()
    {

    }

    /// <summary>
    /// This gets called when it's removed from existence.
    /// </summary>
    public virtual void OnDespawn()
    {

    }

    /// <summary>
    /// used instead of Unity's Update();
    /// </summary>
    /// <returns></returns>
    public IEnumerator PoolUpdate()
    {
        // Ends on its first step, so a coroutine started from this finishes without waiting a
        // frame.
        yield break;
    }
}
