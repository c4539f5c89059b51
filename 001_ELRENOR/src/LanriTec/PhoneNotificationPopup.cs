/*
 * A phone popup that spawns notification entries under a parent transform. ShowNotification
 * dispatches on the requested type, and the tier-reached case builds an entry from the current
 * tier that the SMC manager reports.
 */
using UnityEngine;

namespace LanriTec
{
    public class PhoneNotificationPopup : PhonePopup
    {
        [SerializeField] private PhoneNotification notificationPrefab;
        [SerializeField] private Transform notificationParent;

        public enum NotificationType
        {
            TierReached
        }

        public override void Init (bool overwievMode = false) {
            base.Init (overwievMode);
        }

        public void ShowNotification(NotificationType notificationType)
        {
            switch(notificationType)
            {
                case NotificationType.TierReached:
                    ShowTierReachedNotification();
                break;
            }
        }

        /// <summary>
        /// Each call instantiates a new entry, so repeated calls stack several entries under
        /// notificationParent instead of replacing one.
        /// </summary>
        private void ShowTierReachedNotification()
        {
            var tier = SmcManager.Instance.GetCurrentTier;
            
            var newNotification = Instantiate(notificationPrefab, notificationParent);
            newNotification.InitWithTier(tier, "Important SMC update");
        }

        private void OnNotificationTierClicked()
        {

        }

    }
}
