using System;

namespace ELRENOR
{
    /// <summary>
    /// A value kept under key with the given save and load calls. Each read loads it again, so it
    /// follows the stored value; it reads as its value wherever a T is expected.
    /// </summary>
    public class SavedPlayerData<T>
    {
        readonly string key;
        readonly T defaultValue;
        readonly Action<string, T> save;
        readonly Func<string, T, T> load;

        public SavedPlayerData(string key, T defaultValue, Action<string, T> save, Func<string, T, T> load)
        {
            this.key = key;
            this.defaultValue = defaultValue;
            this.save = save;
            this.load = load;
        }

        public T Value
        {
            get { return load(key, defaultValue); }
            set { save(key, value); }
        }

        public static implicit operator T(SavedPlayerData<T> data)
        {
            return data.Value;
        }
    }
}
