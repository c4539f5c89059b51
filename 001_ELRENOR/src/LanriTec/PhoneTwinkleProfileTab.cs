using UnityEngine;
using UnityEngine.UI;

namespace LanriTec
{
	/// <summary>
	/// A tab of the Twinkle app showing one profile's chats. It is locked until the profile has
	/// chats of its own, and marked while it has chats not read yet; a tap on an unlocked tab
	/// selects it.
	/// </summary>
	public class PhoneTwinkleProfileTab : MonoBehaviour
	{
		[SerializeField]
		private Image avatarImage;
		[SerializeField]
		private GameObject selectedObject;
		[SerializeField]
		private GameObject lockObject;
		[SerializeField]
		private GameObject notificationObject;
		[SerializeField]
		private Button button;

		private PhoneTwinkle twinkle;
		private PhoneTwinkle.ProfileInfo profile;

		public PhoneTwinkle.ProfileInfo Profile { get { return profile; } }

		void Awake()
		{
			button.onClick.AddListener(OnClick);
		}

		public void InitTab(PhoneTwinkle twinkle, PhoneTwinkle.ProfileInfo profile)
		{
			this.twinkle = twinkle;
			this.profile = profile;
			avatarImage.sprite = profile.Correspondent.AvatarSprite;
			notificationObject.SetActive(TwinkleManager.Instance.HasNewChats(profile.Correspondent.Name));
		}

		public void Set(bool selected)
		{
			selectedObject.SetActive(selected);
		}

		public void SetLocked(bool locked)
		{
			lockObject.SetActive(locked);
			button.interactable = !locked;
		}

		public void DisableNotifications()
		{
			notificationObject.SetActive(false);
		}

		private void OnClick()
		{
			twinkle.SelectProfile(this);
		}
	}
}
