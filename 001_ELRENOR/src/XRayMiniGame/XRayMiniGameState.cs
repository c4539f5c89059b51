/*
 * Base for X-ray animator states, giving them the X-ray window as context.
 */
using UnityEngine;

namespace XRayMiniGame
{
	public class XRayMiniGameState : BaseMinigameState<XRayMiniGameWindow>
	{
	}
}
