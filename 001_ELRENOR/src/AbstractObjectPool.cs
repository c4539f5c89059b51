/*
 * Empty generic pool base that restricts pooled items to Unity Object types.
 */
using UnityEngine;

public abstract class AbstractObjectPool<T> : AbstractPool<T>
    where T : Object
{
}
