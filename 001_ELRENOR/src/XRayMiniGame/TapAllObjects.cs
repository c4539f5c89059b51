/*
 * An animator state that waits until every metal object is tapped. toTap is the window's own
 * toFind list, so each removal also empties it for other states. Once the list is empty, the
 * AllObjectsTapped trigger is set on every update.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace XRayMiniGame
{
	public class TapAllObjects : XRayMiniGameState
	{
		private List<MetalObject> toTap;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			toTap = _context.toFind;
			foreach (MetalObject metal in toTap)
			{
				metal.RegisterOnClick(OnClick);
			}
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (toTap.Any())
			{
				return;
			}
			animator.SetTrigger("AllObjectsTapped");
		}

		private void OnClick(MetalObject o)
		{
			_context.OnGameCorrect();
			toTap.Remove(o);
		}
	}
}
