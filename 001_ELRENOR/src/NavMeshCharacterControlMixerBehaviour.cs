using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.AI;
using ELRENOR;


public class NavMeshCharacterControlMixerBehaviour : PlayableBehaviour
{
	private Playable thePlayable;
	private CharacterBehaviour theCharacterBehaviour;

	private PlayableDirector _director;
	public PlayableDirector Director
	{
		// This falls back to the first director found in the scene, which may not be the one
		// playing this track.
		get { return _director ?? (_director = UnityEngine.Object.FindObjectOfType<PlayableDirector>()); }
	}

	public override void OnPlayableCreate(Playable playable)
	{
		thePlayable = playable;
		GameEventSystem.Events.cinematicSkipped.AddListener(OnCinematicSkipped, this);
	}

	public override void OnPlayableDestroy(Playable playable)
	{
		base.OnPlayableDestroy(playable);
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
	{
		base.ProcessFrame(playable, info, playerData);

		if (!theCharacterBehaviour) {
			theCharacterBehaviour = (CharacterBehaviour)playerData;
		}
		if (!theCharacterBehaviour)
			return;

		int inputCount = playable.GetInputCount();

		double closestTime = 0;
		float totalWeight = 0;

		Vector3 newPosition = Vector3.zero;
		Vector3 lookAtEndTarget = Vector3.zero;
		for (int i = 0; i < inputCount; i++)
		{
			totalWeight += playable.GetInputWeight(i);
			ScriptPlayable<NavMeshCharacterControlBehaviour> inputPlayable = (ScriptPlayable<NavMeshCharacterControlBehaviour>)thePlayable.GetInput(i);
			NavMeshCharacterControlBehaviour input = inputPlayable.GetBehaviour ();
			
			// The most recently finished clip, allowing a 0.1 s margin, supplies the resting
			// position. It only applies when no clip has any weight, so the character stays at its
			// last target between clips.
			if (input.clip.end <= Director.time + 0.1f && input.clip.end > closestTime && input.TargetPoint)
			{
				closestTime = input.clip.end;
				newPosition = input.TargetPoint.transform.position;
				lookAtEndTarget = input.forceOrientationOnArrive ? CineLookAtClip.GetLookAtTargetForCharacter (theCharacterBehaviour.Character, input.lookAtDirection) : Vector3.zero;
			}
		}

		if (totalWeight.IsZero() && closestTime > double.Epsilon)
		{
			theCharacterBehaviour.transform.position = newPosition;
			if (lookAtEndTarget != Vector3.zero) {
				theCharacterBehaviour.SetLookAt (lookAtEndTarget, false);
			}
		}
	}

	/// <summary>
	/// On skip, the character jumps to the target of the clip that ends last and takes that clip's
	/// facing.
	/// </summary>
	private void OnCinematicSkipped()
	{
		if (!theCharacterBehaviour) {
			return;
		}

		int inputCount = thePlayable.GetInputCount();

		double closestTime = 0;
		for (int i = 0; i < inputCount; i++)
		{
			ScriptPlayable<NavMeshCharacterControlBehaviour> inputPlayable = (ScriptPlayable<NavMeshCharacterControlBehaviour>)thePlayable.GetInput(i);
			NavMeshCharacterControlBehaviour input = inputPlayable.GetBehaviour ();

			if (input.clip.start + input.clip.duration > closestTime && input.TargetPoint)
			{
				closestTime = input.clip.start + input.clip.duration;
				theCharacterBehaviour.transformCached.position = input.TargetPoint.transform.position;
				theCharacterBehaviour.SetLookAt (CineLookAtClip.GetLookAtTargetForCharacter (theCharacterBehaviour.Character, input.lookAtDirection), false);
			}
		}
	}
}
