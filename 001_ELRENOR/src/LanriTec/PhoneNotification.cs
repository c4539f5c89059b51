/*
 * Fills one notification entry with text and either a plain sprite icon or a tier icon. The two
 * Init methods switch the two icon objects in opposite ways, so after either call exactly one of
 * them is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ELRENOR;

namespace LanriTec
{
    public class PhoneNotification : ELRENORMono
    {
        public enum NotifItemState
        {
            Locked,
            NotifNeeded,
            Seen
        }

        [SerializeField] private Image notificationIcon;
        [SerializeField] private TierIcon tierIcon;
        [SerializeField] private TextMeshProUGUI notificationText;

        public void InitWithIcon(Sprite iconSprite, string text)
        {
            notificationIcon.gameObject.SetActive(true);
            tierIcon.gameObject.SetActive(false);
            notificationIcon.sprite = iconSprite;
            notificationText.text = text;
        }

        /// <summary>
        /// Only the tier's sprite is passed to the tier icon; no other part of the tier is read
        /// here.
        /// </summary>
        public void InitWithTier(SmcTier tier, string text)
        {
            notificationIcon.gameObject.SetActive(false);
            tierIcon.gameObject.SetActive(true);
            tierIcon.Init(tier.TierSprite);
            notificationText.text = text;
        }
    }
}
