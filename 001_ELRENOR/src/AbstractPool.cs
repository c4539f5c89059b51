using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of reusable objects. InitWithSize makes the first objects; Spawn hands out a free one and
/// makes a new one when none is free, so the pool grows as needed; Despawn takes one back.
/// </summary>
public abstract class AbstractPool<T>
{
    protected Transform parentTransform;

    protected readonly List<T> availableObjects = new List<T>();
    protected readonly List<T> spawnedObjects = new List<T>();

    public virtual void InitWithSize(int size, Transform theParentTransform)
    {
        // Set first: CreateObject may build under the parent.
        parentTransform = theParentTransform;

        for (int i = 0; i < size; i++)
        {
            availableObjects.Add(CreateObject());
        }
    }

    protected abstract T CreateObject();

    /// <summary>
    /// Called on each object handed out by Spawn, before Spawn returns it.
    /// </summary>
    protected virtual void OnObjectSpawned(T theObject)
    {
    }

    /// <summary>
    /// Called on each object taken back by Despawn.
    /// </summary>
    protected virtual void OnObjectDespawned(T theObject)
    {
    }

    /// <summary>
    /// Called on each spawned object that DeactivateAll takes back.
    /// </summary>
    protected virtual void OnObjectDeactivated(T theObject)
    {
    }

    public virtual T Spawn()
    {
        T theObject;
        int last = availableObjects.Count - 1;
        if (last >= 0)
        {
            theObject = availableObjects[last];
            availableObjects.RemoveAt(last);
        }
        else
        {
            theObject = CreateObject();
        }

        spawnedObjects.Add(theObject);
        OnObjectSpawned(theObject);
        return theObject;
    }

    /// <summary>
    /// An object that is not out of the pool, for example one despawned already, is ignored.
    /// </summary>
    public virtual void Despawn(T theObject)
    {
        if (!spawnedObjects.Remove(theObject))
        {
            return;
        }

        availableObjects.Add(theObject);
        OnObjectDespawned(theObject);
    }

    /// <summary>
    /// Despawns every spawned object through Despawn, so overrides of Despawn run for each.
    /// </summary>
    public void DespawnAll()
    {
        for (int i = spawnedObjects.Count; --i >= 0;)
        {
            Despawn(spawnedObjects[i]);
        }
    }

    /// <summary>
    /// Takes every spawned object back at once, with OnObjectDeactivated instead of Despawn.
    /// </summary>
    public void DeactivateAll()
    {
        for (int i = spawnedObjects.Count; --i >= 0;)
        {
            T theObject = spawnedObjects[i];
            spawnedObjects.RemoveAt(i);
            availableObjects.Add(theObject);
            OnObjectDeactivated(theObject);
        }
    }
}
