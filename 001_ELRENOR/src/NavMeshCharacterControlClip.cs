/*
 * Timeline clip asset whose playable is a NavMeshCharacterControlBehaviour built from the
 * serialized template. The created behaviour and playable are kept in public fields and replaced
 * on each graph build. The clip supports blending only.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.AI;

[Serializable]
public class NavMeshCharacterControlClip : CharacterClip
{
	[HideInInspector]	
	public Playable thePlayable;
	[HideInInspector]	
	public NavMeshCharacterControlBehaviour behaviour;

	public NavMeshCharacterControlBehaviour template = new NavMeshCharacterControlBehaviour();

	public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
		var playable = ScriptPlayable<NavMeshCharacterControlBehaviour>.Create(graph, template);
		behaviour = playable.GetBehaviour ();
		thePlayable = playable;
		return playable;
	}

	public override ClipCaps clipCaps { get { return ClipCaps.Blending; } }
}
