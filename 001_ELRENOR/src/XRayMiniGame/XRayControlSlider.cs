/*
 * Sets up the X-ray slider on a fixed 0 to 1 range with the success marker hidden; FoundFrequency
 * shows the marker and locks the slider.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

namespace XRayMiniGame
{
	public class XRayControlSlider : ELRENORMono
	{
		private Slider mySlider;
		[SerializeField] private GameObject success;

		public Slider Init(XRayMiniGamePreset preset)
		{
			mySlider = GetComponentInChildren<Slider>();
			mySlider.minValue = 0f;
			mySlider.maxValue = 1f;

			success.SetActive(false);
			return mySlider;
		}

		public void FoundFrequency()
		{
			success.SetActive(true);
			mySlider.interactable = false;
		}
	}
}
