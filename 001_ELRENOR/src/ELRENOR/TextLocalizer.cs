using TMPro;
using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// Shows the text of localizationKey on the text of this game object, with LocalizeValue in its
    /// {0} place, again each time the language changes.
    /// </summary>
    public class TextLocalizer : MonoBehaviour
    {
        [SerializeField]
        string localizationKey;

        int localizeValue;

        public int LocalizeValue
        {
            set
            {
                localizeValue = value;
                Refresh();
            }
        }

        void OnEnable()
        {
            using (GameEventSystem.Context(this))
            {
                GameEventSystem.Events.localizationChanged.AddListener(Refresh);
            }
            Refresh();
        }

        void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        void Refresh()
        {
            var text = GetComponent<TextMeshProUGUI>();
            if (text != null && !string.IsNullOrEmpty(localizationKey))
            {
                text.text = Localization.Localize(localizationKey, localizeValue);
            }
        }
    }
}
