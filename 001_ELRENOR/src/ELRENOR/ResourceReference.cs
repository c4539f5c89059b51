/*
 * Serializable reference to an asset stored as a Resources-relative path. The asset is loaded with
 * Resources.Load the first time Value is read and then cached. Implicit conversions let the
 * reference stand in for T or be tested as a bool.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ELRENOR
{
    [Serializable]
    public class ResourceReference<T> : BaseResourceReference where T : Object
    {
        [SerializeField] private string path;
        [SerializeField] private string guid;

        /// <summary>
        /// Cache only. It is private without SerializeField, so Unity does not save it.
        /// </summary>
        private T resource;

        public string name
        {
            get
            {
                if (resource)
                    return resource.name;

                // With no cached asset and no path, the name is the literal text "null".
                if (string.IsNullOrEmpty(path))
                    return "null";

                // Example: path "UI/Icons/coin" gives "coin", and "UI/coin.big" also gives "coin",
                // because the part after the first dot is dropped.
                var pathFragments = path.Split('/');
                var nameFragments = pathFragments[pathFragments.Length - 1]
                    .Split('.');
                return nameFragments[0];
            }
        }

        public static implicit operator T(ResourceReference<T> resourceReference)
        {
            return resourceReference == null ? null : resourceReference.Value;
        }

        public static implicit operator bool(ResourceReference<T> resourceReference)
        {
            // Reading this can trigger a load, and it logs an error when the path does not
            // resolve.
            return resourceReference != null && !string.IsNullOrEmpty(resourceReference.path)
                                             && resourceReference.Value;
        }

        public T Value
        {
            get
            {
                // Unity's bool test treats a destroyed asset as missing, so a destroyed cache is
                // reloaded from path.
                if (!resource)
                {
                    if (string.IsNullOrEmpty(path)) return null;

                    Load();

                    if (!resource)
                        Debug.LogError("Can't find resource of type " + typeof(T).Name + " at " + path);
                }

                return resource;
            }
            set
            {
                // Replaces only the cache. The path is unchanged and is used again if the assigned
                // object is null or destroyed.
                resource = value;
            }
        }

        void Load()
        {
            resource = Resources.Load<T>(path);
        }

        /// <summary>
        /// Example: "Assets/Game/Resources/UI/coin.png" becomes "UI/coin.png" and then "UI/coin".
        /// </summary>
        private static string ResourcesRelativePath(string fullPath)
        {
            int index = fullPath.LastIndexOf("Resources/", StringComparison.Ordinal);
            if (index >= 0)
            {
                fullPath = fullPath.Substring(index + "Resources/".Length);
            }

            int extensionPathIndex = fullPath.LastIndexOf('.');
            if (extensionPathIndex >= 0)
            {
                fullPath = fullPath.Substring(0, extensionPathIndex);
            }

            return fullPath;
        }

        public override Type ReferenceType
        {
            get { return typeof(T); }
        }

        public override Object Resource
        {
            get { return Value; }
            // The cast throws InvalidCastException for an object that is not a T. Null passes
            // through.
            set { Value = (T)value; }
        }
    }
}
