namespace ELRENOR
{
    /// <summary>
    /// A singleton kept across scene loads. The first one awoken stays; one awoken later, as when
    /// its scene is loaded again, destroys its own game object. Instance is null before the first
    /// Awake.
    /// </summary>
    public abstract class PersistentSingleton<T> : ELRENORMono where T : PersistentSingleton<T>
    {
        static T instance;

        public static T Instance
        {
            get { return instance; }
        }

        public virtual void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }

            instance = (T)this;
            DontDestroyOnLoad(gameObject);
        }
    }
}
