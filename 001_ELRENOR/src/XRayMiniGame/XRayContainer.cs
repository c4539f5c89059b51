/*
 * Hides each of a preset's metal objects inside a randomly chosen child soft object, and tints its
 * own image and those soft objects together. Init must run before SetColor, because SetColor loops
 * over the soft objects that Init collects.
 */
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.UI;

namespace XRayMiniGame
{
	public class XRayContainer : ELRENORMono
	{
		private SoftObject[] softObjects;
		private Image myImage;

		private void Awake()
		{
			myImage = GetComponent<Image>();
		}

		public void Init(XRayMiniGamePreset preset, List<MetalObject> toFind)
		{
			softObjects = GetComponentsInChildren<SoftObject>();
			List<SoftObject> tempOptions = softObjects.ToList();
			foreach (var metalObject in preset.metalObjects)
			{
				SoftObject softObject;
				// Picks come without repeats until every soft object holds a metal object; only
				// after that can one soft object receive several.
				if (tempOptions.Any())
				{
					var index = Random.Range(0, tempOptions.Count);
					softObject = tempOptions[index];
					tempOptions.RemoveAt(index);
				}
				else
				{
					softObject = softObjects.GetElementAtRandomIndex();
				}

				softObject.SpawnMetalObject(metalObject, toFind);
			}
		}

		public void SetColor(Color color)
		{
			myImage.color = color;
			foreach (SoftObject softObject in softObjects)
			{
				softObject.SetColor(color);
			}
		}
	}
}
