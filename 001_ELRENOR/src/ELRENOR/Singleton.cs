namespace ELRENOR
{
    /// <summary>
    /// A scene object of which one is used at a time: the last one awoken. Instance is null before
    /// its Awake and once it is destroyed; instance is the same field.
    /// </summary>
    public abstract class Singleton<T> : ELRENORMono where T : Singleton<T>
    {
        protected static T instance;

        public static T Instance
        {
            get { return instance; }
        }

        protected virtual void Awake()
        {
            instance = (T)this;
        }
    }
}
