/*
 * A hidden metal item in the X-ray minigame. SetAround must run first: it creates a background
 * image sibling, caches the color and components, and hides the item with its button disabled.
 * RegisterOnClick later enables the button, and Found removes the background and shows the found
 * sprite.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

namespace XRayMiniGame
{
	public class MetalObject : ELRENORMono
	{
		[SerializeField] private Sprite foundSprite;
		[SerializeField] private Sprite backgroundSprite;
		private GameObject backgroundObject;

		public Image myImage;
		private Color myImageColor;
		private Image backgroundImage;
		private Button myButton;
		private Animator myAnimator;

		public void SetAround(SoftObject softObject)
		{
			backgroundObject = new GameObject(name + "Background", typeof(Image));
			Transform t = transform;
			Transform parent = t.parent;
			backgroundObject.transform.SetParent(parent, false);
			backgroundObject.transform.position = t.position;
			backgroundObject.transform.rotation = t.rotation;
			backgroundObject.transform.SetAsLastSibling();
			backgroundImage = backgroundObject.GetComponent<Image>();
			backgroundImage.sprite = backgroundSprite;

			backgroundImage.SetNativeSize();
			myImage.SetNativeSize();

			myImageColor = myImage.color;
			SetAlpha(0f);
			// The item is placed last and the background just under it, but never below the soft
			// object; e.g. with six children and the soft object at index 2, the item goes to 5
			// and the background to max(3, 4) = 4.
			int siblingIndex = softObject.transform.GetSiblingIndex() + 1;
			t.SetAsLastSibling();
			backgroundObject.transform.SetSiblingIndex(Mathf.Max(siblingIndex, t.GetSiblingIndex() - 1));
			myAnimator = GetComponent<Animator>();
			myButton = GetComponent<Button>();
			myButton.interactable = false;
		}

		private void SetAlpha(float alpha)
		{
			myImageColor.a = alpha;
			myImage.color = myImageColor;
		}

		public void SetAlphaAndBackgroundColor(float alpha, Color color)
		{
			SetAlpha(alpha);
			backgroundImage.color = color;
		}

		public void Found()
		{
			Destroy(backgroundObject);
			SetAlpha(1f);
			myImage.sprite = foundSprite;
			myAnimator.SetTrigger("Found");
		}

		private void Tapped()
		{
			myAnimator.SetTrigger("Tapped");
		}

		public void Deactive()
		{
			myImage.raycastTarget = false;
		}

		public void RegisterOnClick(Action<MetalObject> onClick)
		{
			myButton.interactable = true;
			// Each call adds another listener; a tap plays Tapped before calling back.
			myButton.onClick.AddListener(() =>
			{
				this.Tapped();
				onClick(this);
			} );
		}
	}
}
