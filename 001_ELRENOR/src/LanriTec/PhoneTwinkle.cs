/*
 * Shows the chat app: profile tabs tied to inspector-configured profiles, a list of chat entries
 * for the selected profile, and scrolling message bubbles for the selected chat. Chats unlocked in
 * TwinkleManager are regrouped per profile into one chat per counterpart. Choosing a tab rebuilds
 * the entries, and choosing an entry rebuilds the bubbles. After bubbles are added, the content
 * height is refreshed, the view scrolls to the bottom, and the top and bottom masks follow the
 * scroll position.
 */
using TMPro;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ELRENOR;
using System.Collections;
using DG.Tweening;

namespace LanriTec
{
	public class PhoneTwinkle : PhonePopup
	{
		/// <summary>
		/// Configured in the inspector; Chats is filled at runtime by GroupChats, which can also
		/// set IsUnlocked.
		/// </summary>
		[Serializable]
		public class ProfileInfo
		{
			public TwinkleCorrespondent Correspondent;
			public bool IsUnlocked;
			[HideInInspector]
			public List<TwinkleChat> Chats;
		}

		[SerializeField]
		private PhoneTwinkleChatEntry chatEntryPrefab;
		[SerializeField]
		private float phoneMessageBalloonOffset;
		[SerializeField]
		private ScrollRect chatsScrollView;
		[SerializeField]
		private ScrollRect messagesScrollView;
		[SerializeField]
		private RectTransform chatsContent;
		[SerializeField]
		private RectTransform messagesContent;
		[SerializeField]
		private RectTransform messagesScrollRect;
		[SerializeField]
		private Image profileAvatarImage;
		[SerializeField]
		private TextMeshProUGUI profileNameText;
		[SerializeField]
		private PhoneTwinkleMessageBubble senderMessagePrefab;
		[SerializeField]
		private PhoneTwinkleMessageBubble receiverMessagePrefab;
		[SerializeField]
		private Image messagesTopMask;
		[SerializeField]
		private Image messagesBottomMask;
		[SerializeField]
		private List<ProfileInfo> availableProfiles;
		[SerializeField]
		private List<PhoneTwinkleProfileTab> profileTabs;

		private List<PhoneTwinkleChatEntry> chatEntries;
		private int selectedChatEntryIndex;
		private PhoneTwinkleChatEntry currentChatEntry;
		private ProfileInfo selectedProfile;
		private PhoneTwinkleProfileTab currentProfileTab;
		private Sprite chatCorrespondentAvatarSprite;

		public override void Init(bool overwievMode = false)
		{
			base.Init(overwievMode);
			// The first configured profile is the one shown on open, so availableProfiles needs at
			// least one entry.
			selectedProfile = availableProfiles[0];
			InitProfiles();
			InitPosts(selectedProfile);

			messagesScrollView.onValueChanged.AddListener(OnMessagesScrollValueChanged);
		}

		void OnEnable()
		{
			// Rebuilds only on re-enable, when entries already exist, and resets the list to the
			// first profile; on the first enable, Init does the building.
			if (chatEntries != null && chatEntries.Count > 0)
			{
				foreach (var item in chatEntries)
				{
					Destroy(item.gameObject);
				}
				chatEntries.Clear();
				selectedProfile = availableProfiles[0];
				InitPosts(selectedProfile);
			}
		}

		void Update()
		{
		}

		private void InitProfiles()
		{
			// Tabs pair with profiles by index, so a count mismatch logs an error and leaves every
			// tab uninitialised.
			if (availableProfiles.Count != profileTabs.Count)
			{
				Debug.LogError("PhoneTwinkle profiles count doesn't equal profile tabs!");
				return;
			}

			for (int i = 0; i < profileTabs.Count; i++)
			{
				profileTabs[i].InitTab(this, availableProfiles[i]);
				// Chats are grouped before the lock state is set, because GroupChats may switch
				// IsUnlocked on.
				availableProfiles[i].Chats = GroupChats(TwinkleManager.Instance.GetUnlockedChats(availableProfiles[i].Correspondent.Name), availableProfiles[i]);
				profileTabs[i].SetLocked(!availableProfiles[i].IsUnlocked);
				if (profileTabs[i].Profile == selectedProfile)
                {
					profileTabs[i].Set(true);
					currentProfileTab = profileTabs[i];
				}
				else
                {
					profileTabs[i].Set(false);
				}
			}
		}

		private void InitPosts(ProfileInfo profile)
		{
			var chats = profile.Chats;
			// A profile without chats leaves the header, the entry list and the messages from the
			// previous profile in place.
			if (chats.Count == 0)
			{
				return;
			}
			profileAvatarImage.sprite = chats[0].HeroCorrespondent.AvatarSprite;
			profileNameText.text = chats[0].HeroCorrespondent.LocalizedName;

			chatEntries = new List<PhoneTwinkleChatEntry>();
			PhoneTwinkleChatEntry item = null;
			TwinkleManager.Instance.ResetNewChatsCounter();
			chatsContent.DestroyAllChildren();
			for (int i = 0; i < chats.Count; i++)
			{
				item = Instantiate(chatEntryPrefab, chatsContent);
				var otherCorrespondent = chats[i].OtherCorrespondent;
				item.Init(this, chats[i], otherCorrespondent);
				item.transform.localScale = Vector3.one;
				// The two sibling calls together move each entry to the end, so entries appear in
				// chats order with the last chat selected.
				item.transform.SetAsFirstSibling();
				item.SetSelected(i == (chats.Count - 1));
				item.transform.SetAsLastSibling();
				chatEntries.Add(item);
			}

			if (chatEntries.Count > 0)
			{
				// The index starts at the last entry, matching the one highlighted in the loop.
				selectedChatEntryIndex = chatEntries.Count - 1;
				SelectChatEntry(chatEntries[selectedChatEntryIndex]);
			}
		}

		/// <summary>
		/// Keeps a dialog only if the profile's hero owns its chat or is its other side. It files
		/// the dialog under the counterpart: the dialog's other side when that is not the hero,
		/// otherwise the owning chat's hero. Example for hero A: a chat owned by A with dialogs to
		/// B and C yields groups B and C; a dialog in a chat owned by B addressed to A joins group
		/// B; a dialog from B to C is dropped.
		/// </summary>
		private List<TwinkleChat> GroupChats(List<TwinkleChat> chats, ProfileInfo profile)
		{
			var groupDict = new Dictionary<TwinkleCorrespondent.TwinkleCorrespondentName, TwinkleChat>();
			var heroCorrespondent = profile.Correspondent;
			foreach (var item in chats)
			{
				foreach (var dialog in item.Dialogs)
				{
					if (dialog.OtherCorrespondent.Name != heroCorrespondent.Name && item.HeroCorrespondent.Name != heroCorrespondent.Name)
					{
						continue;
					}
					var groupByCorrespondent = dialog.OtherCorrespondent.Name != heroCorrespondent.Name
						? dialog.OtherCorrespondent : item.HeroCorrespondent;
					if (groupDict.ContainsKey(groupByCorrespondent.Name))
					{
						groupDict[groupByCorrespondent.Name].Dialogs.Add(dialog);
					}
					else
					{
						var newChat = new TwinkleChat();
						newChat.Dialogs = new List<TwinkleChat.TwinkleDialog>();
						newChat.Dialogs.Add(dialog);
						newChat.HeroCorrespondent = heroCorrespondent;
						newChat.OtherCorrespondent = groupByCorrespondent;
						groupDict[groupByCorrespondent.Name] = newChat;
					}

					// This is a reference comparison; the profile unlocks only when a kept dialog
					// comes from a chat owned by its own hero object.
					if (item.HeroCorrespondent == heroCorrespondent)
                    {
						profile.IsUnlocked = true;
                    }
				}
			}

			return new List<TwinkleChat>(groupDict.Values);
		}

		public void SelectPrevChat()
		{
			// "Previous" raises the index toward the end of the list; at the end it clamps and
			// leaves the selection unchanged.
			if (++selectedChatEntryIndex > chatEntries.Count - 1)
			{
				selectedChatEntryIndex = chatEntries.Count - 1;
			}
			else
			{
				SelectChatEntry(chatEntries[selectedChatEntryIndex]);
			}
		}

		public void SelectNextChat()
		{
			// Mirror of SelectPrevChat: lowers the index and clamps at 0 without reselecting.
			if (--selectedChatEntryIndex < 0)
			{
				selectedChatEntryIndex = 0;
			}
			else
			{
				SelectChatEntry(chatEntries[selectedChatEntryIndex]);
			}
		}

		public void SelectChatEntry(PhoneTwinkleChatEntry chatEntry)
		{
			if (currentChatEntry != null)
			{
				currentChatEntry.SetSelected(false);
			}

			currentChatEntry = chatEntry;
			chatEntry.SetSelected(true);

			// Destroy only takes effect at the end of the frame, so when bubbles exist the new
			// ones are added a frame later by the coroutine; empty content is filled right away.
			if (messagesContent.childCount > 0)
			{
				StartCoroutine(ShowChatMessagesCoroutine(chatEntry.Chat));
			}
			else
			{
				messagesContent.sizeDelta = new Vector2(messagesContent.sizeDelta.x, 0f);
				ShowChatMessages(chatEntry.Chat);
			}
		}

		public void SelectProfile(PhoneTwinkleProfileTab profileTab)
		{
			if (currentProfileTab != null)
				currentProfileTab.DisableNotifications();

			currentProfileTab.Set(false);
			currentProfileTab = profileTab;
			currentProfileTab.Set(true);

			selectedProfile = profileTab.Profile;
			// Rebuilds the chat entries, which selects the profile's last chat when it has any.
			InitPosts(selectedProfile);
		}

		private IEnumerator ShowChatMessagesCoroutine(TwinkleChat chat)
		{
			messagesContent.DestroyAllChildren();
			messagesContent.sizeDelta = new Vector2(messagesContent.sizeDelta.x, 0f);
			yield return null; // wait for destroy
			ShowChatMessages(chat);
		}

		private void ShowChatMessages(TwinkleChat chat)
		{
			// Analytics receive the counterpart's localized name each time a chat is shown.
			GameEventSystem.Events.twinkleAnalytics.Invoke(chat.OtherCorrespondent.LocalizedName);
			// Calculate correct chatCorrespondentAvatar and chatCorrespondentName
			chatCorrespondentAvatarSprite = chat.OtherCorrespondent == selectedProfile.Correspondent ? selectedProfile.Correspondent.AvatarSprite : chat.OtherCorrespondent.AvatarSprite;
			var chatCorrespondentName = chat.OtherCorrespondent == selectedProfile.Correspondent ? selectedProfile.Correspondent.LocalizedName : chat.OtherCorrespondent.LocalizedName;

			// Messages from all dialogs are flattened in dialog order. Those sent by the selected
			// profile become sender bubbles with its name; all others become receiver bubbles with
			// the counterpart's name.
			List<TwinkleChat.TwinkleDialog.TwinkleMessageInfo> messages = new List<TwinkleChat.TwinkleDialog.TwinkleMessageInfo>();
			foreach (var dialog in chat.Dialogs)
			{
				messages.AddRange(dialog.Messages);
			}
			for (int i = 0; i < messages.Count; i++)
			{
				var balloonType = messages[i].Sender == selectedProfile.Correspondent.Name ? PhoneBalloon.PhoneBalloonType.Sender : PhoneBalloon.PhoneBalloonType.Reciver;
				var messageSenderName = balloonType == PhoneBalloon.PhoneBalloonType.Sender ? selectedProfile.Correspondent.LocalizedName : chatCorrespondentName;
				AddPhoneBalloonMessage(balloonType, messages[i].LocalizedText, messageSenderName);
			}
			StartCoroutine(AdjustMessagesContent());
		}

		private PhoneTwinkleMessageBubble AddPhoneBalloonMessage(PhoneBalloon.PhoneBalloonType phoneBalloonType, string balloonText, string senderName)
		{
			// Sender bubbles use the header avatar set in InitPosts, and receiver bubbles use the
			// avatar stored by ShowChatMessages.
			var messageBubble = Instantiate(phoneBalloonType == PhoneBalloon.PhoneBalloonType.Sender ? senderMessagePrefab : receiverMessagePrefab, messagesContent);
			messageBubble.Init(phoneBalloonType == PhoneBalloon.PhoneBalloonType.Sender ? profileAvatarImage.sprite : chatCorrespondentAvatarSprite, senderName, balloonText);
			return messageBubble;
		}

		private IEnumerator AdjustMessagesContent()
		{
			// One frame lets the new bubbles enter the layout; turning the ContentSizeFitter off
			// and on then makes it recompute the content height.
			yield return null;

			var csf = messagesContent.GetComponent<ContentSizeFitter>();

			csf.enabled = false;
			csf.enabled = true;

			yield return new WaitForMilliseconds(50);

			// 0 is the bottom of a vertical ScrollRect, so the newest message shows. The change
			// event is raised by hand so the masks update even when the position was already 0.
			messagesScrollView.verticalNormalizedPosition = 0;
			messagesScrollView.onValueChanged.Invoke(Vector2.zero);
		}

		private void OnMessagesScrollValueChanged(Vector2 v)
		{
			var topColor = messagesTopMask.color;
			var bottomColor = messagesBottomMask.color;

			// Content shorter than the viewport cannot scroll, so both masks are hidden.
			if (messagesContent.sizeDelta.y < messagesScrollRect.sizeDelta.y)
			{
				messagesTopMask.color = new Color(topColor.r, topColor.g, topColor.b, 0f);
				messagesBottomMask.color = new Color(bottomColor.r, bottomColor.g, bottomColor.b, 0f);
				return;
			}

			// The argument is ignored and the position is read from the scroll view. The top mask
			// shows below 0.9 and the bottom mask above 0.1: at 0 only the top shows, at 0.5 both,
			// at 1 only the bottom.
			var normalizedPos = messagesScrollView.verticalNormalizedPosition;
			messagesTopMask.color = new Color(topColor.r, topColor.g, topColor.b, normalizedPos < 0.9f ? 1 : 0);
			messagesBottomMask.color = new Color(bottomColor.r, bottomColor.g, bottomColor.b, normalizedPos > 0.1f ? 1 : 0);
		}

		public override void Close()
		{
			// Notifications on the open tab are cleared before the shared close runs.
			currentProfileTab.DisableNotifications();
			base.Close();
		}
	}
}
