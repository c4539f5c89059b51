/*
 * Serializable data of clips and per-clip options for forced length, loop count and blend length.
 * OnGraphStart is overridden with an empty body, so the base class version does not run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using ELRENOR;

[Serializable]
public class PauseAnimationSetterBehaviour : CharacterPlayableBehaviour
{
	public List<AnimationClip> clips;

	public List<CineAnimClipInfo> options;

	[HideInInspector]
	public bool hasMigrated = false;

	public override void OnGraphStart(Playable playable)
	{
	}
}

[Serializable]
public class CineAnimClipInfo
{
	[Range(0, 15000)]
	[Tooltip("if Force Clip Length = 0, than clip length = common clip length.")]
	public int ForceClipLength;

	[Range(0f, 5f)]
	public int loopCount = 1;

	[Range(0f, 10000.0f)]
	public float BlendLength = .3f;
}
