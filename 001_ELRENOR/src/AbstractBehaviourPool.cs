/*
 * Pools Behaviour components by adding each new one to the pool's parent GameObject, which is why
 * initialization refuses to run without a parent Transform.
 */
using System;
using UnityEngine;

public abstract class AbstractBehaviourPool<T> : AbstractPool<T>
    where T : Behaviour
{
    public override void InitWithSize(int size, Transform theParentTransform)
    {
        if (theParentTransform == null)
            throw new Exception("This type of AbstractPool requires a Transform 'theParentTransform' to be initialized.");

        base.InitWithSize(size, theParentTransform);
    }

    protected override T CreateObject()
    {
        return parentTransform.gameObject.AddComponent<T>();
    }
}
