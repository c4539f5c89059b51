/*
 * Concrete pool of plain PoolableMono objects that adds no behaviour of its own.
 */
using UnityEngine;

public class MonoPool : AbstractPoolableMonoPool<PoolableMono>
{
}
