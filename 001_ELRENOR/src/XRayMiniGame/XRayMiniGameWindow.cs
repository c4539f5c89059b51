/*
 * Sets up the X-ray minigame. The base init picks a preset and hands this window to its animator
 * states. Then a random container from the preset is spawned, and its Init receives the empty
 * toFind list. The slider, and the gradient from the Gradient2 component, are fetched last and
 * exposed as properties.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace XRayMiniGame
{
	public class XRayMiniGameWindow : MiniGameWindow
	{
		public Gradient gradient { get; private set; }
		public XRayMiniGamePreset selectedGame { get; private set; }
		public override Type PresetType { get { return typeof(XRayMiniGamePreset); } }
		public XRayContainer xrayContainer { get; private set; }
		public List<MetalObject> toFind { get; private set; }
		public XRayControlSlider sliderControl { get; private set; }
		public Slider slider { get; private set; }
		
		[SerializeField] private Transform containerSpawnPoint;
		public Animator sliderAnimator;

		public override void InitMiniGameWindow(MiniGame owner, Customer customer)
		{
			selectedGame = BaseInit<XRayMiniGamePreset, XRayMiniGameState, XRayMiniGameWindow>(owner, customer);

			// The container is parented to containerSpawnPoint with its local position zeroed, so
			// it sits exactly at that point.
			xrayContainer = Instantiate(selectedGame.containerPrefab.GetElementAtRandomIndex(), containerSpawnPoint, false);
			xrayContainer.transform.localPosition = Vector3.zero;
			toFind = new List<MetalObject>();
			xrayContainer.Init(selectedGame, toFind);

			sliderControl = GetComponentInChildren<XRayControlSlider>();

			gradient = GetComponent<Gradient2>().EffectGradient;
			slider = sliderControl.Init(selectedGame);
		}
	}
}
