/*
 * Each frame, finds the registered ambience point nearest the main camera and plays its sound,
 * stopping the previous point's sound when the nearest point changes. AmbienceSFXPoint components
 * add and remove themselves from AmbienceSFXPoints. Animatic start and end events pause and resume
 * this work through stopAmbience. previousSFXPoint records the point whose sound was last started,
 * so StartNewAmbienceSFX needs currentClosestSFXPoint already set for the frame.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

public class AmbienceTracker : AutoSingleton<AmbienceTracker>
{
	public List<AmbienceSFXPoint> AmbienceSFXPoints;
	Vector3 cameraPosition;
	AmbienceSFXPoint previousSFXPoint;
	public AmbienceSFXPoint currentClosestSFXPoint;
	bool stopAmbience;
	SFX currentPlayingSFX;

	void OnEnable()
	{
		using (GameEventSystem.Context(this))
		{
			var events = GameEventSystem.Events;
			events.animaticStart.AddListener(AnimaticStarted);
			events.animaticEnd.AddListener(AnimaticFinished);
		}
	}

	void Update()
	{
		if (stopAmbience)
			return;

		if (AmbienceSFXPoints.Count > 0)
		{
			// Without a main camera the last known position is reused, which is the zero vector
			// until a camera has been seen.
			if(Camera.main != null){
				cameraPosition = Camera.main.gameObject.transform.position;
			}

			var closest = this.AmbienceSFXPoints[0];
			Vector3 closestPosition = closest.Transform.position;
			float distance = Vector3.Distance(closestPosition, cameraPosition);
			currentClosestSFXPoint = this.AmbienceSFXPoints[0];

			for (int i = 1; i < this.AmbienceSFXPoints.Count; i++)
			{
				var pos = this.AmbienceSFXPoints[i];
				float distanceSqr = Vector3.Distance(pos.Transform.position, cameraPosition);
				if (distanceSqr < distance)
				{
					distance = distanceSqr;
					currentClosestSFXPoint = pos;
				}
			}


			// A sound starts only when nothing has been started yet or the nearest point has
			// changed; e.g. moving from point A to point B stops A's sound and plays B's.
			if (previousSFXPoint != null)
			{
				if (previousSFXPoint != currentClosestSFXPoint)
				{
					StartNewAmbienceSFX(currentClosestSFXPoint.AmbienceSFX);
				}
			}
			else
			{
				StartNewAmbienceSFX(currentClosestSFXPoint.AmbienceSFX);
			}
		}
		else
		{
			// With no points registered, any playing sound is stopped and previousSFXPoint
			// cleared, so the next point to register starts its sound at once.
			if (currentPlayingSFX != null)
			{
				SFXSingletonPlayer.StaticStop(currentPlayingSFX);
				currentPlayingSFX = null;
			}
			previousSFXPoint = null;
		}
	}

	void AnimaticStarted()
	{
		// previousSFXPoint is cleared, so the sound of the nearest point resumes once the
		// animatic ends.
		stopAmbience = true;
		SFXSingletonPlayer.StaticStop(currentPlayingSFX);
		previousSFXPoint = null;
	}


	void AnimaticFinished()
	{
		stopAmbience = false;
	}

	/// <summary>
	/// Stops the sound of the point started last, plays sfx with GameParameters'
	/// worldMapAmbienceAMG, then records the current nearest point as the one last started.
	/// </summary>
	void StartNewAmbienceSFX(SFX sfx)
	{
		currentPlayingSFX = sfx;
		if (previousSFXPoint != null)
			SFXSingletonPlayer.StaticStop(previousSFXPoint.AmbienceSFX);
		SFXSingletonPlayer.StaticPlay(sfx, ScriptableObjectSingleton<GameParameters>.Instance.worldMapAmbienceAMG);
		previousSFXPoint = currentClosestSFXPoint;

	}


}
