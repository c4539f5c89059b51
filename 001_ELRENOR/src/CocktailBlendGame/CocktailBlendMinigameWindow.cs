/*
 * A drag mini-game in which ingredients are dropped into a blender. Each drop plays a sound and
 * moves on to the next blender picture. Once all objects are in place, the timer stops, the
 * blender animates and every draggable is hidden. After one second the end callback runs. The
 * animated hint shows at start and hides on drag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DragMiniGame;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

namespace CocktailBlendGame
{
    public class CocktailBlendMinigameWindow : DragMinigameWindow
	{
		[SerializeField] private Button buttonBlend;
		[SerializeField] private Animator blenderAnimator;
		[SerializeField] RectTransform tutorialArrowAnchor;

		/// <summary>
		/// One object per fill stage; only the one at currentBlenderState is active.
		/// </summary>
		[SerializeField]
		private List<GameObject> blenderStates;

		[SerializeField]
		private GameObject animatedHint;

		[SerializeField]
		private SFX BlenderWorkingSFX;

		[SerializeField]
		private SFX DropItemSFX;

		private int currentBlenderState = 0;

		public override void InitMiniGameWindow(MiniGame owner, Customer customer)
		{
			base.InitMiniGameWindow(owner, customer);
			ShowHint();
			this.ActivateBlenderState(currentBlenderState);
		}

		public override void ShowHint()
		{
			this.animatedHint.SetActive(true);
			this.hintInfo.Position = this.tutorialArrowAnchor.position;
			base.ShowHint();
		}

		public override void OnObjectDrag()
		{
			this.animatedHint.SetActive(false);
		}

		public override void OnObjectDrop()
		{
			SFXSingletonPlayer.StaticPlay(this.DropItemSFX, GameParameters.Instance.miniGameAMG);
			this.currentBlenderState++;
			// With 3 states, the first two drops show stages 1 and 2; a third drop makes the index
			// 3, so nothing changes and stage 2 stays visible.
			if (this.currentBlenderState < this.blenderStates.Count)
			{
				ActivateBlenderState(this.currentBlenderState);
			}
		}

		private void ActivateBlenderState(int blenderState)
		{
			for (int i = 0; i < this.blenderStates.Count; i++)
			{
				this.blenderStates[i].SetActive(i == blenderState);
			}
		}

		private IEnumerator Blend()
		{
			this.blenderAnimator.enabled = true;

			SFXSingletonPlayer.StaticPlay(this.BlenderWorkingSFX, GameParameters.Instance.miniGameAMG);
 
			// Hides every draggable under the window so only the blender animation remains.
			var draggables = GetComponentsInChildren<DragMiniGame.DragDraggable>();
			foreach (var draggable in draggables)
			{
				draggable.gameObject.SetActive(false);

			}
			yield return new WaitForSeconds(1f);
			if (onGameEnd != null)
			{
				// The end callback runs only if one is set.
				onGameEnd();
			}
		}

		public override void OnAllObjectsOnPlace()
		{
			StopUpdate();
			StartCoroutine(Blend());
			// Runs at once, without waiting for the one-second blend.
			ShowEndObjects();
		}

		public override bool CheckEnd()
		{
			// The end is reached when objectContainer has no children left.
			return objectContainer.transform.childCount == 0;
		}
	}
}
