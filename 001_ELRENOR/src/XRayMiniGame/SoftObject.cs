/*
 * A soft container piece that scatters metal objects inside its own spawn rectangles. Awake
 * collects its images so SetColor can tint them. SpawnMetalObject instantiates a metal beside it
 * and adds the metal to the caller's list and to its own. It then lets the metal build its
 * background relative to this object.
 */
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.UI;

namespace XRayMiniGame
{
	public class SoftObject : ELRENORMono
	{
		[SerializeField] private Rect[] spawnRects;
		private Image[] myImages;
		private List<MetalObject> spawnedList;

		private void OnDrawGizmosSelected()
		{
			if (spawnRects == null)
			{
				return;
			}

			RectTransform t = GetComponent<RectTransform>();
			foreach (Rect rect in spawnRects)
			{
				rect.Draw(Color.cyan, t);
			}
		}

		private void Awake()
		{
			myImages = GetComponentsInChildren<Image>();
		}

		public void SpawnMetalObject(MetalObject metalObjectPrefab, List<MetalObject> toFind)
		{
			MetalObject myMetal = Instantiate(metalObjectPrefab, transform.parent, false);
			toFind.Add(myMetal);

			spawnedList = spawnedList ?? new List<MetalObject>();
			spawnedList.Add(myMetal);

			var spawnRect = spawnRects.GetElementAtRandomIndex();
			// Lerping each axis with Random.value picks a uniform point in the rect, in local
			// space; TransformPoint then turns it into a world position.
			Vector2 randomPosition = new Vector2(Mathf.Lerp(spawnRect.xMin, spawnRect.xMax, Random.value), Mathf.Lerp(spawnRect.yMin, spawnRect.yMax, Random.value));
			myMetal.transform.position = transform.TransformPoint(randomPosition);
			myMetal.transform.localRotation = Quaternion.Euler(0f, 0f, 360 * Random.value);

			myMetal.SetAround(this);
		}

		public void SetColor(Color color)
		{
			foreach (Image image in myImages)
			{
				image.color = color;
			}
		}
	}
}
