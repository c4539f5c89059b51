using UnityEngine;

/// <summary>
/// Pool of copies of a PoolableMono prefab, made under the pool's parent. A despawned copy stays
/// active (its OnDespawn hides it); DeactivateAll deactivates the spawned copies, and Spawn
/// activates a copy again.
/// </summary>
public abstract class AbstractPoolableMonoPool<T> : AbstractPool<T>
    where T : PoolableMono
{
    protected T prefab;

    public virtual void InitWithSize(int size, T thePrefab, Transform theParentTransform)
    {
        prefab = thePrefab;
        base.InitWithSize(size, theParentTransform);
    }

    protected override T CreateObject()
    {
        // Local values of the prefab are kept under the parent.
        return Object.Instantiate(prefab, parentTransform, false);
    }

    protected override void OnObjectSpawned(T theObject)
    {
        if (!theObject.gameObject.activeSelf)
        {
            theObject.gameObject.SetActive(true);
        }
    }

    protected override void OnObjectDeactivated(T theObject)
    {
        theObject.gameObject.SetActive(false);
    }
}
