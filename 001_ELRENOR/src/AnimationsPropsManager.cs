/*
 * Pools prop GameObjects used by animations. Live props sit in propsInstances. Released ones are
 * deactivated and moved to propsPool, where CreateProp looks for one made from the same prefab
 * before instantiating a new one. GetProp can instead return a live prop with the same id, so
 * several animations share it. The first creation hooks DestroyAll to the level-clear event, and
 * DestroyAll destroys every prop in both lists and empties them.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AnimationsPropsManager
    {
        private static readonly List<AnimationProp> propsInstances = new List<AnimationProp>();

        private static readonly List<AnimationProp> propsPool = new List<AnimationProp>();

        /// <summary>
        /// Set the first time a prop is created, so the level-clear listener is added only once for
        /// as long as this static class lives.
        /// </summary>
        private static bool registered;

        private static AnimationProp CreateProp(AnimationPropsSettings settings)
        {
            if (!registered)
            {
                registered = true;
                ELRENOR.GameEventSystem.Events.onClearLevel.AddListener(DestroyAll, registered);
            }

            AnimationProp prop = null;
            int foundIndex = propsPool.Count;
            // Walks backwards, so the most recently pooled prop for the prefab is reused, and the
            // loop stops right after the removal.
            while ((--foundIndex) >= 0)
            {
                var tweenableProp = propsPool[foundIndex];
                if (tweenableProp.prefab == settings.propPrefab)
                {
                    propsPool.RemoveAt(foundIndex);
                    prop = tweenableProp;
                    break;
                }
            }

            if (!prop)
            {
                var instance = Object.Instantiate(settings.propPrefab);
                prop = instance.GetComponent<AnimationProp>();
                // If the prefab has no AnimationProp, one is added, so every tracked entry is an
                // AnimationProp.
                if(!prop)
                    prop = instance.AddComponent<AnimationProp>();
            }
            prop.prefab = settings.propPrefab;
            prop.id = settings.id;
            propsInstances.Add(prop);
            return prop;
        }

        public static AnimationProp GetProp(AnimationPropsSettings settings, bool pickupExistingOne)
        {
            if (pickupExistingOne)
            {
                // Returns the first live prop with a matching id and does not add it to the list
                // again.
                foreach (var checkProp in propsInstances)
                {
                    if(checkProp.id == settings.id)
                        return checkProp;
                }
            }
            return CreateProp(settings);
        }

        // Pooling
        public static void ReleaseProp(AnimationProp prop, Vector3 shiftProp)
        {
            if (!prop)
                return;
            int foundIndex = propsInstances.Count;
            while ((--foundIndex) >= 0)
            {
                // Matches by reference, so only the entry of the prop passed in is removed.
                if (propsInstances[foundIndex] == prop)
                {
                    prop.locked = false;
                    propsInstances.RemoveAt(foundIndex);
                    // The prop is pooled hidden, so the next request for its prefab shows it again.
                    propsPool.Add(prop);
                    prop.Drop(shiftProp);
                    prop.gameObject.SetActive(false);
                    break;
                }
            }
        }

        private static void DestroyList(List<AnimationProp> props)
        {
            foreach (AnimationProp prop in props)
            {
                // Props already destroyed elsewhere compare equal to null under Unity's equality
                // and are skipped.
                if (prop != null)
                    Object.Destroy(prop.gameObject);
            }
            props.Clear();
        }

        public static void DestroyAll()
        {
            DestroyList(propsInstances);
            DestroyList(propsPool);
        }
    }
