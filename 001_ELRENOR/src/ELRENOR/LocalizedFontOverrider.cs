using TMPro;
using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// Gives the text on this game object the font of the current language, when that language
    /// names one, on enable and each time texts are loaded.
    /// </summary>
    public class LocalizedFontOverrider : MonoBehaviour
    {
        void OnEnable()
        {
            using (GameEventSystem.Context(this))
            {
                GameEventSystem.Events.localizationLoaded.AddListener(OnLocalizationLoaded);
            }
            OnLocalizationLoaded();
        }

        void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        public void OnLocalizationLoaded()
        {
            var localization = ScriptableObjectSingleton<Localization>.Instance;
            var text = GetComponent<TextMeshProUGUI>();
            if (localization == null || text == null)
            {
                return;
            }

            var font = localization.CurrentFont;
            if (font != null)
            {
                text.font = font;
            }
        }
    }
}
