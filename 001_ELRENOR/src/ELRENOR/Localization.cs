using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// The game's texts, one table of key and text for each language, and the font each language
    /// needs. Localize gives a key's text in the current language, or the key itself when that
    /// language has no text for it. The language starts as the one chosen last, else the system's
    /// when supported, else the first supported one.
    /// </summary>
    public class Localization : ScriptableObjectSingleton<Localization>
    {
        [Serializable]
        public class Entry
        {
            public string key;
            public string text;
        }

        [Serializable]
        public class LanguageTexts
        {
            public SystemLanguage language;
            /// <summary>
            /// Font for this language's texts; none keeps each text's own font.
            /// </summary>
            public TMP_FontAsset font;
            public Entry[] entries;
        }

        const string LanguagePrefsKey = "Language";

        /// <summary>
        /// The languages the player can choose.
        /// </summary>
        public SystemLanguage[] supportedLanguages;

        [SerializeField]
        LanguageTexts[] languages;

        [NonSerialized]
        Dictionary<string, string> texts;
        [NonSerialized]
        LanguageTexts current;
        [NonSerialized]
        SystemLanguage currentLanguage;

        /// <summary>
        /// Setting it loads that language's texts, keeps the choice for the next runs and tells
        /// the game: onLocalizationChange with the old and new names when it differs, then
        /// localizationChanged.
        /// </summary>
        public SystemLanguage CurrentLanguage
        {
            get
            {
                EnsureLoaded();
                return currentLanguage;
            }
            set
            {
                SystemLanguage previous = CurrentLanguage;
                LoadLanguage(value);
                PlayerPrefs.SetString(LanguagePrefsKey, value.ToString());
                if (previous != value)
                {
                    GameEventSystem.Events.onLocalizationChange.Invoke(new[] { previous.ToString(), value.ToString() });
                }
                GameEventSystem.Events.localizationChanged.Invoke();
            }
        }

        /// <summary>
        /// The font of the current language, or null.
        /// </summary>
        public TMP_FontAsset CurrentFont
        {
            get
            {
                EnsureLoaded();
                return current != null ? current.font : null;
            }
        }

        /// <summary>
        /// Keeps only the supported languages that are also in available.
        /// </summary>
        public void UpdateLanguageSystems(SystemLanguage[] available)
        {
            supportedLanguages = (supportedLanguages ?? new SystemLanguage[0]).Where(available.Contains).ToArray();
        }

        /// <summary>
        /// Makes language the current one with its texts, then raises localizationLoaded.
        /// </summary>
        public void LoadLanguage(SystemLanguage language)
        {
            currentLanguage = language;
            current = languages == null ? null : languages.FirstOrDefault(l => l.language == language);
            texts = new Dictionary<string, string>();
            if (current != null && current.entries != null)
            {
                foreach (Entry entry in current.entries)
                {
                    texts[entry.key] = entry.text;
                }
            }
            GameEventSystem.Events.localizationLoaded.Invoke();
        }

        void EnsureLoaded()
        {
            if (texts != null)
            {
                return;
            }

            SystemLanguage language;
            if (!Enum.TryParse(PlayerPrefs.GetString(LanguagePrefsKey, string.Empty), out language) || !IsSupported(language))
            {
                language = IsSupported(Application.systemLanguage) || supportedLanguages == null || supportedLanguages.Length == 0
                    ? Application.systemLanguage
                    : supportedLanguages[0];
            }
            LoadLanguage(language);
        }

        bool IsSupported(SystemLanguage language)
        {
            return supportedLanguages != null && supportedLanguages.Contains(language);
        }

        public static string Localize(string key)
        {
            string text;
            Localization localization = Instance;
            if (localization != null && key != null)
            {
                localization.EnsureLoaded();
                if (localization.texts.TryGetValue(key, out text))
                {
                    return text;
                }
            }
            return key;
        }

        /// <summary>
        /// The key's text with args put in its {0}, {1}… places.
        /// </summary>
        public static string Localize(string key, params object[] args)
        {
            return string.Format(Localize(key), args);
        }

        public static bool HasKey(string key)
        {
            Localization localization = Instance;
            if (localization == null || key == null)
            {
                return false;
            }
            localization.EnsureLoaded();
            return localization.texts.ContainsKey(key);
        }
    }
}
