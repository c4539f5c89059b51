using System.Reflection;
using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// A settings asset of which the game has one. Instance loads it from Resources, under the
    /// type's name in the folder its ScriptableSingletonFolder attribute names (the Resources root
    /// without one), and is null while there is no such asset.
    /// </summary>
    public abstract class ScriptableObjectSingleton<T> : ScriptableObject where T : ScriptableObjectSingleton<T>
    {
        protected static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Resources.Load<T>(AssetPath);
                }
                return _instance;
            }
        }

        public static bool HasAsset
        {
            get { return Instance != null; }
        }

        static string AssetPath
        {
            get
            {
                var folder = typeof(T).GetCustomAttribute<ScriptableSingletonFolderAttribute>(true);
                return folder == null || string.IsNullOrEmpty(folder.folder)
                    ? typeof(T).Name
                    : folder.folder + "/" + typeof(T).Name;
            }
        }
    }
}
