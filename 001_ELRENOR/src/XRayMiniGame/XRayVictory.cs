/*
 * Victory state: entering it plays the completion feedback, and leaving it runs OnGameFinished,
 * which scores the hearts and closes the window.
 */
using ELRENOR;
using UnityEngine;

namespace XRayMiniGame
{
	public class XRayVictory : XRayMiniGameState
	{
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			_context.OnGameFinished();
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			_context.OnGameCompleted();
		}
	}
}
