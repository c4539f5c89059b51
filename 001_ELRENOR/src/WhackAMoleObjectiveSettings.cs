/*
 * Level data for the whack-a-mole objective: the hit count that finishes it and, per object, a
 * sprite, millisecond timings and animator trigger names.
 */
using System.Collections.Generic;
using UnityEngine;

public class WhackAMoleObjectiveSettings : BaseObjectiveSettings
{
	public List<WhackAMoleObjectInfo> Objects;
	public int ObjectsToHitCount = 4;

	public override int GetObjectiveSteps() => ObjectsToHitCount;

	[System.Serializable]
	public class WhackAMoleObjectInfo
	{
		public Sprite ObjectSprite;
		public int AppearanceStartDelay = 2000;
		public int AppearancesDelay = 5000;
		public int StayTime = 2000;
		public string AnimationShowTrigger = "Show";
		public string AnimationHideTrigger = "Hide";
	}
}
