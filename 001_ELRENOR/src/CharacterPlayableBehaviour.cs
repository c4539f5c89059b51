/*
 * Captures the track's bound CharacterBehaviour from playerData while processing frames; the cast
 * is retried each frame while the field is still null.
 */
using UnityEngine;
using UnityEngine.Playables;

public class CharacterPlayableBehaviour : PlayableBehaviour 
{
	[HideInInspector]
	public CharacterBehaviour characterBehaviour;

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
	{
		if (characterBehaviour == null)
		{
			characterBehaviour = playerData as CharacterBehaviour;
		}
	}
}
