using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// The player's progress: PlayerPrefs calls under other names, kept apart for each profile.
    /// Every key is stored in the engine's PlayerPrefs behind the current profile's name, so two
    /// profiles never read each other's values. Missing keys give the default, 0 or an empty string
    /// as PlayerPrefs does.
    /// </summary>
    public static class PlayerData
    {
        const string CurrentProfileKey = "CurrentProfileName";
        const string DefaultProfileName = "Player";

        /// <summary>
        /// The profile whose values are read and written; this is a device setting, not a
        /// profile's own value.
        /// </summary>
        public static string CurrentProfileName
        {
            get { return PlayerPrefs.GetString(CurrentProfileKey, DefaultProfileName); }
        }

        static string ProfileKey(string key)
        {
            return CurrentProfileName + "/" + key;
        }

        public static int LoadInt(string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(ProfileKey(key), defaultValue);
        }

        public static void SaveInt(string key, int value)
        {
            PlayerPrefs.SetInt(ProfileKey(key), value);
        }

        public static float LoadFloat(string key, float defaultValue = 0f)
        {
            return PlayerPrefs.GetFloat(ProfileKey(key), defaultValue);
        }

        public static void SaveFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(ProfileKey(key), value);
        }

        public static string LoadString(string key, string defaultValue = "")
        {
            return PlayerPrefs.GetString(ProfileKey(key), defaultValue);
        }

        public static void SaveString(string key, string value)
        {
            PlayerPrefs.SetString(ProfileKey(key), value);
        }

        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(ProfileKey(key));
        }

        public static void Delete(string key)
        {
            PlayerPrefs.DeleteKey(ProfileKey(key));
        }

        /// <summary>
        /// Stores an object of a [Serializable] class with all its fields, private ones included,
        /// the way a binary formatter would; the value is kept as text with its type's name.
        /// </summary>
        public static void SaveObject(string key, object value)
        {
            Type type = value.GetType();
            using (var stream = new MemoryStream())
            {
                new DataContractSerializer(type).WriteObject(stream, value);
                SaveString(key, type.FullName + ", " + type.Assembly.GetName().Name + "|" + Convert.ToBase64String(stream.ToArray()));
            }
        }

        /// <summary>
        /// The object stored under key, or defaultValue when there is none or it cannot be read
        /// back.
        /// </summary>
        public static object LoadObject(string key, object defaultValue)
        {
            string saved = LoadString(key, string.Empty);
            int separator = saved.IndexOf('|');
            if (separator < 0)
            {
                return defaultValue;
            }

            try
            {
                Type type = Type.GetType(saved.Substring(0, separator), true);
                byte[] data = Convert.FromBase64String(saved.Substring(separator + 1));
                using (var stream = new MemoryStream(data))
                {
                    return new DataContractSerializer(type).ReadObject(stream);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerData: cannot read '" + key + "': " + e.Message);
                return defaultValue;
            }
        }
    }
}
