using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// A singleton that is never missing: Instance takes the one in the scene, or creates a game
    /// object holding one when the scene has none.
    /// </summary>
    public abstract class AutoSingleton<T> : ELRENORMono where T : AutoSingleton<T>
    {
        static T instance;

        /// <summary>
        /// Whether an instance exists now, without creating one.
        /// </summary>
        public static bool HasBeenInstantiated
        {
            get { return instance != null; }
        }

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            instance = (T)this;
        }
    }
}
