/*
 * Pools objects that return themselves on a timer. Each spawn runs the object's OnSpawn hook and
 * starts a coroutine on it that gives it back to the same pool once its time to live has passed.
 */
using UnityEngine;
using System.Collections;

namespace ELRENOR
{
    public class AutoDespawnPool : AbstractPoolableMonoPool<AutoDespawnPoolableMono>
    {
        public override AutoDespawnPoolableMono Spawn()
        {
            AutoDespawnPoolableMono thisMono = base.Spawn();

            thisMono.OnSpawn();
            thisMono.PlanDespawn(this);

            return thisMono;
        }

        public override void Despawn(AutoDespawnPoolableMono myPoolableMono)
        {
            base.Despawn(myPoolableMono);
            myPoolableMono.OnDespawn();
        }
    }

    public class AutoDespawnPoolableMono : PoolableMono
    {
        [SerializeField]
        public int timeToLive = 1000;

        /// <summary>
        /// The coroutine runs on the pooled object, so it keeps the pool reference it was given at
        /// spawn time.
        /// </summary>
        public void PlanDespawn(AutoDespawnPool thePool)
        {
            StartCoroutine(DespawnAfterTTL(thePool));
        }

        IEnumerator DespawnAfterTTL(AutoDespawnPool thePool)
        {
            // The value is in milliseconds, converted to seconds. The default 1000 waits 1.0 s,
            // and because float division keeps fractions, 250 waits 0.25 s.
            yield return new WaitForSeconds(timeToLive / 1000.0f);

            thePool.Despawn(this);
        }
    }
}
