/*
 * Shows the photo-feed app. Init reads all posts from SnapgramManager, builds one post item per
 * post into a scroll, moves near the latest unlocked post and resets the manager's new-post
 * counter. Each frame it refreshes the page label and fades the side masks near the scroll ends.
 * Clicking a post zooms its picture into an overlay, and Close empties the scroll and zooms the
 * picture back.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;

namespace LanriTec
{
	public class PhoneSnapgram : PhonePopup
	{
		[SerializeField]
		private Animator likesBubbleAnimator;
		[SerializeField]
		private float likesBubbleVisibleTime = 3.0f;
		[SerializeField]
		private TextMeshProUGUI likesText;

		[SerializeField]
		private SnapgramPostItem snapgramPostPrefab;
		[SerializeField]
		private ScrollBase scroll;
		[SerializeField]
		private RectTransform postsContainer;
		[SerializeField]
		private Button leftArrowButton;
		[SerializeField]
		private Button rightArrowButton;
		[SerializeField]
		private TextMeshProUGUI page;

		[SerializeField]
		private Image sideMaskLeft;
		[SerializeField]
		private Image sideMaskRight;

		[SerializeField]
		private GameObject zoomObject;
		[SerializeField]
		private Image zoomImage;
		[SerializeField]
		private Vector2 zoomImageDestPos = Vector2.zero;
		[SerializeField]
		private Vector2 zoomImageDestScale = Vector2.one;
		[SerializeField]
		private float zoomTime = 0.2f;

		private Coroutine likesBubbleCoroutine;
		private SnapgramPostItem currentPost;
		private List<SnapgramPostInfo> posts;
		private Color sideMaskColor;
		private float scrollMargin;
		private float scrollMarginEnd;
		private Image zoomingPictureSrc;
		private int pagesCount;

		void Start()
		{
			// The left mask's inspector colour is captured once; Update reuses it for both masks
			// and changes only alpha.
			sideMaskColor = sideMaskLeft.color;
			scrollMargin = 0.05f;
			scrollMarginEnd = 1f - scrollMargin;
		}

		public override void Init(bool overwievMode = false)
		{
			base.Init(overwievMode);
			posts = SnapgramManager.Instance.GetAllPosts();
			InitPosts(0);
			SnapgramManager.Instance.ResetNewPostsCounter();
		}

		void Update()
		{
			page.text = string.Format("{0}/{1}", scroll.CurrentPage + 1, pagesCount);

			// With scrollMargin 0.05, the left mask fades in over the first 5% of the scroll and
			// the right one fades out over the last 5%. Example: x = 0.025 gives left alpha 0.5, x
			// = 0.975 gives right alpha 0.5, and x = 1 hides the right mask.
			float x = scroll.ScrollRect.horizontalNormalizedPosition;
			sideMaskLeft.color = new Color(sideMaskColor.r, sideMaskColor.g, sideMaskColor.b, Mathf.Min(x / scrollMargin, 1f));
			sideMaskRight.color = new Color(sideMaskColor.r, sideMaskColor.g, sideMaskColor.b, 1f - ((Mathf.Max(x, scrollMarginEnd) - scrollMarginEnd) / scrollMargin));
		}

		private void InitPosts(int index)
		{
			// The page total is two less than the post count, e.g. 10 posts show "n/8".
			pagesCount = posts.Count - 2;

			var scrollObjects = new List<ScrollObject>();
			// Ends as the highest index whose item reports Unlocked after Init, or 0 if none does.
			int unlockedIndex = 0;
			for (int i = 0; i < posts.Count; i++)
			{
				var item = Instantiate(snapgramPostPrefab);
				item.Init(posts[i], this, postsContainer);
				if (item.Unlocked)
				{
					unlockedIndex = i;
				}
				item.name = i.ToString();
				var scrollObjectComponent = item.GetComponent<ScrollObject>();
				scrollObjectComponent.Id = i;
				scrollObjects.Add(scrollObjectComponent);
			}
			scroll.Init(scrollObjects);

			// Indices 0 and 1 leave the scroll where Init put it; otherwise it stops one post
			// before the latest unlocked one, e.g. posts 0–5 unlocked scrolls to index 4.
			if (unlockedIndex > 1)
			{
				scroll.MoveScrollToIndex(unlockedIndex - 1);
			}
		}

		public void OnButtonPlus()
		{
		}

        private IEnumerator LikesBubbleCoroutine()
		{
			likesBubbleAnimator.SetBool("visible", true);
			yield return new WaitForSeconds(likesBubbleVisibleTime);
			likesBubbleAnimator.SetBool("visible", false);
			likesBubbleCoroutine = null;
		}

		private void ScrollButtonsSetIntractable(bool interactable)
		{
			leftArrowButton.interactable = interactable;
			rightArrowButton.interactable = interactable;
		}

		public void OnScrollLeft()
		{
		}


		public void OnScrollRight()
		{
		}

		/// <summary>
		/// Walks scroll objects from the end, playing the unlock animation on unlocked ones until
		/// itemsAmount have played, then scrolls to one before the last index reached. Example: 6
		/// objects with 0–3 unlocked and itemsAmount 2 animates 3 and 2, stops at last = 2 and
		/// scrolls to 1. With too few unlocked items the loop runs out at last = -1 and scrolls to
		/// 0. Zero or negative amounts do nothing.
		/// </summary>
		public override void AnimateNewItems(int itemsAmount)
		{
			var counter = 0;
			if (itemsAmount > 0)
			{
				var last = 0;
				for (last = scroll.ScrollObjects.Count - 1; last >= 0; last--)
				{
					if (scroll.ScrollObjects[last].GetComponent<SnapgramPostItem>().Unlocked)
					{
						scroll.ScrollObjects[last].GetComponent<SnapgramPostItem>().AnimateUnlocking();
						counter++;
						if (counter == itemsAmount)
						{
							break;
						}
					}
				}
				scroll.MoveScrollToIndex(Mathf.Max(last - 1, 0));
			}
		}

		public void OnItemClick(SnapgramPostItem item)
		{
			// Clicks while the overlay is active are ignored, so the stored source stays the
			// picture ZoomPictureOut returns to.
			if (!zoomObject.activeSelf)
			{
				zoomingPictureSrc = item.PictureImage;
				ZoomPictureIn(zoomingPictureSrc);
			}
		}

		public override void Close()
		{
			// The base close runs first (events, sound, fade coroutine), and the scroll is emptied
			// right after it, without waiting for the fade.
			base.Close();

			scroll.DeleteAll();
			ZoomPictureOut();
		}

		/// <summary>
		/// The overlay copies the source's sprite, position and scale so it seems to grow out of
		/// the thumbnail. It then moves and scales toward the configured destination over zoomTime
		/// with an overshooting ease.
		/// </summary>
		private void ZoomPictureIn(Image pictureToZoom)
		{
			zoomImage.sprite = pictureToZoom.sprite;
			var fromRect = pictureToZoom.GetComponent<RectTransform>();
			var toRect = zoomImage.GetComponent<RectTransform>();
			toRect.position = fromRect.position;
			toRect.localScale = fromRect.localScale;
			LeanTween.move(toRect, (Vector3)zoomImageDestPos, zoomTime).setEase(LeanTweenType.easeOutBack);
			LeanTween.scale(toRect, (Vector3)zoomImageDestScale, zoomTime).setEase(LeanTweenType.easeOutBack);
			zoomObject.SetActive(true);
		}

		public void ZoomPictureOut()
		{
			// Nothing happens until a picture has been zoomed at least once; after that the source
			// reference is kept.
			if (zoomingPictureSrc == null)
			{
				return;
			}
			var toRect = zoomImage.GetComponent<RectTransform>();
			LeanTween.move(toRect, zoomingPictureSrc.GetComponent<RectTransform>().position, zoomTime).setEase(LeanTweenType.easeInBack);
			// The overlay is hidden only when the scale tween completes.
			LeanTween.scale(toRect, zoomingPictureSrc.GetComponent<RectTransform>().localScale, zoomTime).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
			{
				zoomObject.SetActive(false);
			});
		}
	}
}
