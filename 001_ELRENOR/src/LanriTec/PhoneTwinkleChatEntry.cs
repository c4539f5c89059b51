using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LanriTec
{
	/// <summary>
	/// An entry of the Twinkle chat list: the other correspondent's avatar and name. A tap selects
	/// its chat.
	/// </summary>
	public class PhoneTwinkleChatEntry : MonoBehaviour
	{
		[SerializeField]
		private Image avatarImage;
		[SerializeField]
		private TextMeshProUGUI nameText;
		[SerializeField]
		private GameObject selectedObject;
		[SerializeField]
		private Button button;

		private PhoneTwinkle twinkle;
		private TwinkleChat chat;

		public TwinkleChat Chat { get { return chat; } }

		void Awake()
		{
			button.onClick.AddListener(OnClick);
		}

		public void Init(PhoneTwinkle twinkle, TwinkleChat chat, TwinkleCorrespondent correspondent)
		{
			this.twinkle = twinkle;
			this.chat = chat;
			avatarImage.sprite = correspondent.AvatarSprite;
			nameText.text = correspondent.LocalizedName;
		}

		public void SetSelected(bool selected)
		{
			selectedObject.SetActive(selected);
		}

		private void OnClick()
		{
			twinkle.SelectChatEntry(this);
		}
	}
}
