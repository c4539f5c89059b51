/*
 * Serialized settings for one X-ray variant: container and metal prefabs to choose from, a target
 * range limited to 0 to 1, and tuning defaults.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

namespace XRayMiniGame
{
	public class XRayMiniGamePreset : MiniGamePreset
	{
		[SerializeField] public XRayContainer[] containerPrefab;
		[SerializeField] public MetalObject[] metalObjects;
		[SerializeField, MinMaxRange(0f, 1f)] public MinMaxRange correctPosition;
		[SerializeField] public float tolerance = 0.025f;
		[SerializeField] public float visibleThreshold = 0.05f;
		[SerializeField] public int winDuration = 500;
	}
}
