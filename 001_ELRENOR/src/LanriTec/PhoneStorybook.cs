/*
 * Shows the story-book app: one post item per StorybookManager post, displayed one at a time with
 * a fade and a page label. It compares the SmcManager likes score with the value saved under
 * "Storybook_likes" to choose which post to open. When the new-posts flag is set, it plays unlock
 * animations that chain forward through posts the new score passed. The first Init builds the
 * items and may run the tutorial; later Init calls re-initialise the same items and redo the
 * selection.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using TMPro;
using ELRENOR;
using DG.Tweening;

namespace LanriTec
{
	public class PhoneStorybook : PhonePopup
	{
		[SerializeField]
		private StorybookPostItem storybookPostPrefab;
		[SerializeField]
		private RectTransform postsContainer;
		[SerializeField]
		private TextMeshProUGUI pageText;
		[SerializeField]
		private StorybookTutorial tutorial;
		[SerializeField]
		private SFX likesFillSfx;
		[SerializeField]
		private TextMeshProUGUI grandTotalLikesText;

		private List<StorybookPostInfo> posts;
		private List<StorybookPostItem> postItems;

		private int pagesCount;
		private int prevLikes;
		private bool tutorialCall = false;
		private int currentPostIndex = -1;

		public override void Init(bool overwievMode = false)
		{
			// Repeat opens skip building and the tutorial, and refresh from the posts list loaded
			// the first time.
			if (initialized)
			{
				grandTotalLikesText.text = SmcManager.Instance.SmcScore.ToString();
				UpdatePosts();
				return;
			}
			initialized = true;

			base.Init(overwievMode);
			posts = StorybookManager.Instance.GetAllPosts();

			InitPosts();
			grandTotalLikesText.text = SmcManager.Instance.SmcScore.ToString();

			// The tutorial opens the second post, so it needs at least two posts. Remaining likes
			// is that post's next tier minus the score, e.g. tier 500 and score 320 give 180.
			// prevLikes is not loaded on this path and stays 0.
			if (MainScreenController.Instance.IsSnapgramTutor && !tutorialCall)
			{
				SwitchPost(1);
				var likesReamining = postItems[1].TierLikesNext - SmcManager.Instance.SmcScore;
				tutorial.SetLikesRemainig(likesReamining);
				tutorial.SequenceSnapgramTutorialShow();
				tutorialCall = true;
			}
			else
			{
				// The choice of post uses the saved likes, not the current score, so the unlock
				// animation can play from the old value before UpdateLikes stores the new one.
				prevLikes = PlayerData.LoadInt("Storybook_likes", 0);
				var animateUnlocking = IsNewlyUnlockedPost();
				var lastUnlockedIndex = LastUnlockedPostItemIndex(prevLikes);
				var currentPost = SwitchPost(lastUnlockedIndex, true, animateUnlocking);
				UpdateLikes();
			}
		}

		private void UpdateLikes()
		{
			var currentLikes = SmcManager.Instance.SmcScore;
			// The stored value only grows: saved 300 with a score of 250 leaves it at 300.
			if (currentLikes > prevLikes)
			{
				prevLikes = currentLikes;
				PlayerData.SaveInt("Storybook_likes", currentLikes);
			}
		}

		private void InitPosts()
		{
			postItems = new List<StorybookPostItem>();
			for (int i = 0; i < posts.Count; i++)
			{
				var postItem = Instantiate(storybookPostPrefab);
				// Each item also receives the previous post's info, or null for the first.
				postItem.Init(posts[i], i > 0 ? posts[i - 1] : null, postsContainer);
				postItem.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
				postItem.name = i.ToString();
				// Items start hidden; SwitchPost activates the one shown.
				postItem.gameObject.SetActive(false);

				postItems.Add(postItem);
			}
		}

		private void UpdatePosts()
		{
			for (int i = 0; i < postItems.Count; i++)
			{
				postItems[i].Init(posts[i], i > 0 ? posts[i - 1] : null, postsContainer);
			}

			var animateUnlocking = IsNewlyUnlockedPost();
			var lastUnlockedIndex = LastUnlockedPostItemIndex(prevLikes);
			var currentPost = SwitchPost(lastUnlockedIndex, true, animateUnlocking);
			UpdateLikes();
		}

		private StorybookPostItem SwitchPost(int postIndex, bool insta = false, bool animateUnlocking = false)
		{
			// -1 means nothing is shown yet, so the first switch has nothing to fade out.
			if (currentPostIndex != -1)
			{
				postItems[currentPostIndex].GetComponent<FadeInOut>().FadeOut(0.2f, insta, true);
			}
			currentPostIndex = postIndex;
			postItems[currentPostIndex].gameObject.SetActive(true);
			postItems[currentPostIndex].GetComponent<FadeInOut>().FadeIn(0, insta);
			postItems[currentPostIndex].OnSelected();
			// Moved to last sibling so it draws over the post fading out.
			postItems[currentPostIndex].transform.SetAsLastSibling();

			pageText.text = string.Format("{0}/{1}", currentPostIndex + 1, postItems.Count);

			if (animateUnlocking)
			{
				SFXSingletonPlayer.StaticPlay(likesFillSfx, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);

				postItems[currentPostIndex].AnimateUnlocking(() => {
					// On completion, the chain moves to the next post if it is unlocked. If that
					// post's next tier is below prevLikes, it gets its own unlock animation;
					// otherwise its likes animate up from the start. Example: prevLikes 800 and
					// next tier 600 continue the chain, while next tier 1000 only animates likes.
					// Chained switches fade instead of being instant.
					if (currentPostIndex + 1 < postItems.Count && postItems[currentPostIndex + 1].IsUnlocked)
					{
						var isPrevStateLocked = postItems[currentPostIndex+1].TierLikesNext < prevLikes;
						var postItem = SwitchPost(currentPostIndex + 1, animateUnlocking: isPrevStateLocked);
						if (!isPrevStateLocked)
						{
							postItem.AnimateLikesFromStartToCurrent();
						}
					}
				}, prevLikes);
			}
			return postItems[currentPostIndex];
		}

		private int LastUnlockedPostIndex()
		{
			int index = 0;
			for (int i = 0; i < posts.Count; i++)
			{
				if (posts[i].Unlocked)
					index = i;
			}
			return index;
		}

		/// <summary>
		/// Returns the first post whose next tier is above currentLikes; when none is, the last post.
		/// </summary>
		private int LastUnlockedPostItemIndex(int currentLikes)
		{
			// Example: tiers 100, 300, 600 with 300 likes return index 2, since 300 is not above
			// 300; 700 likes also return 2. With no items it returns -1.
			for (int i = 0; i < postItems.Count; i++)
			{
				if (postItems[i].TierLikesNext > currentLikes)
				{
					return i;
				}
			}
			return postItems.Count - 1;
		}

		private bool IsNewlyUnlockedPost()
		{
			// Only reads the flag; nothing here resets it.
			return PlayerData.LoadInt("Storybook_new_posts_key", 0) > 0;
		}

		public void OnScrollLeft()
		{
			var index = currentPostIndex - 1;
			if (index >= 0)
			{
				SwitchPost(index);
			}
		}

		public void OnScrollRight()
		{
			var index = currentPostIndex + 1;
			// posts and postItems have the same length because InitPosts builds one item per post.
			if (index < posts.Count)
			{
				SwitchPost(index);
			}
		}

		public void OnStorybookClose()
		{
			tutorial.CloseTutor();
		}
	}
}
