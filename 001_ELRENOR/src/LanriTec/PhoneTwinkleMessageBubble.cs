using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LanriTec
{
	/// <summary>
	/// One message of a Twinkle chat: the sender's avatar and name over the text.
	/// </summary>
	public class PhoneTwinkleMessageBubble : MonoBehaviour
	{
		[SerializeField]
		private Image avatarImage;
		[SerializeField]
		private TextMeshProUGUI senderNameText;
		[SerializeField]
		private TextMeshProUGUI messageText;

		public void Init(Sprite avatar, string senderName, string message)
		{
			avatarImage.sprite = avatar;
			senderNameText.text = senderName;
			messageText.text = message;
		}
	}
}
