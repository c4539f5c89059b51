/*
 * Drives a character along a NavMesh path over a timeline clip's duration, from a start object (or
 * the character's current position) to a target. Unless useWorldPosition is set, positions go
 * through PlaneProj into navmesh space for path finding and back to world space for placement.
 * GetPath computes the path and its length once and caches both; PositionOnPathForRatio depends on
 * that length. ProcessFrame maps clip time through an ease curve, built from the clip's ease-in
 * and ease-out, to a point on the path. ResetPath clears the cached path, points and curve so they
 * are rebuilt on next use.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.AI;
using System.Linq;
using ELRENOR;


[Serializable]
public class NavMeshCharacterControlBehaviour : CharacterPlayableBehaviour
{
	public bool ignorePause;
	public GameObjectByPath startObject;
	public GameObjectByPath targetObject;
	public bool useWorldPosition;
	public bool forceOrientationOnArrive;
	[HideInInspector]
	public CineLookAtClip.lookAtDirection lookAtDirection;

	private AnimationCurve theCurve;
	private GameObject _startPoint;

	public GameObject StartPoint
	{
		get {
			if (!_startPoint)
			{
				_startPoint = startObject.Get();
			}
			return _startPoint;
		}
	}
	private GameObject _targetPoint;
	public GameObject TargetPoint
	{
		get 
		{ 
			if (!_targetPoint) 
			{
				_targetPoint = targetObject.Get();
			}
			return _targetPoint; 
		}
	}

	[HideInInspector]
	public TimelineClip clip;
	NavMeshPath thePath;
	private float pathLength;

	/// <summary>
	/// Guards the one-shot CinematicMoveTo. ResetPath does not clear it.
	/// </summary>
	private bool sentGoToMessage;

	public void ResetPath() 
	{
		thePath = null;
		_targetPoint = null;
		_startPoint = null;
		theCurve = null;
	}

	public NavMeshPath GetPath() {
		// Calculate path once since it is expensive
		if (thePath == null) {
			if (!TargetPoint) {
				Debug.LogWarning ("Target point has not been set in NavMeshCharacterControlClip");
				return null;
			}

			thePath = new NavMeshPath ();

			Vector3 resolvedOriginalPosition;
			if (StartPoint != null)
			{
				resolvedOriginalPosition = ResolveTransform(StartPoint.transform.position);
			}
			else
			{
				resolvedOriginalPosition = ResolveTransform(characterBehaviour.transform.position);
			}
			NavMesh.CalculatePath(resolvedOriginalPosition, ResolveTransform(TargetPoint.transform.position), NavMesh.AllAreas, thePath);
			// Sum of the distances between consecutive corners. It stays 0 for a path with fewer
			// than two corners.
			pathLength = 0f;
			if (thePath.corners.Length > 1)
			{
				for (int i = 1; i < thePath.corners.Length; i++)
				{
					pathLength += (thePath.corners[i] - thePath.corners[i-1]).magnitude;
				}
			}
		}
		return thePath;
	}

	public override void ProcessFrame(Playable playable, FrameData info, object playerData) {
		base.ProcessFrame (playable, info, playerData);
		if (!characterBehaviour)
			return;
		if (ignorePause && Application.isPlaying) {
			if (!sentGoToMessage) {
				sentGoToMessage = true;
				GetPath ();
				// Speed is path length over clip duration, e.g. 12 units in 4 s gives 3 units per
				// second. It is sent only once per behaviour instance.
				characterBehaviour.CinematicMoveTo (TargetPoint.transform.position, pathLength / (float)playable.GetDuration ());
			}
		}
		else
		if (StartPoint != null && TargetPoint != null && StartPoint.transform.position == TargetPoint.transform.position)
		{
			// When start and target coincide, the character is simply placed there and turned
			// toward lookAtDirection.
			characterBehaviour.transform.position = StartPoint.transform.position;
				
			Vector3 resolvedOriginalPosition = ResolveTransform(characterBehaviour.transform.position);
			Vector3 lookAtTarget = CineLookAtClip.GetNormalizedVector(lookAtDirection) + resolvedOriginalPosition;
			characterBehaviour.SetLookAt(lookAtTarget, true);
		}
		else
		{
			if (theCurve == null || theCurve.keys.Length == 0)
			{
				CreateAnimationCurve();
			}
			var nextCorner = Vector3.zero;
			// Normalized clip time is eased by the curve and turned into a point on the path; e.g.
			// 2 s into a 4 s clip gives 0.5 before easing.
			var newPosition = InverseResolveTransform(PositionOnPathForRatio(theCurve.Evaluate((float)playable.GetTime() / (float)playable.GetDuration()), out nextCorner));

			if (forceOrientationOnArrive && playable.GetTime () > playable.GetDuration() - clip.easeOutDuration) {
				// Blend runs from 0 to 1 over the ease-out, e.g. duration 4 s, ease-out 1 s and
				// time 3.5 s give 0.5. It turns the look direction from the next corner toward
				// lookAtDirection.
				var blend = (playable.GetTime () - (playable.GetDuration () - clip.easeOutDuration)) / clip.easeOutDuration;
				var lookForward = nextCorner;
				var charaPos = ResolveTransform (characterBehaviour.transform.position);
				nextCorner = Vector3.Lerp ((lookForward-charaPos).normalized, CineLookAtClip.GetNormalizedVector (lookAtDirection), (float)blend);
				nextCorner += charaPos;
			}

			characterBehaviour.SetLookAt (nextCorner, false);
			characterBehaviour.transform.position = newPosition;
		}
	}

	private Vector3 ResolveTransform(Vector3 originalPosition)
	{
		if (useWorldPosition)
		{
			return originalPosition;
		}
		else
		{
			return Singleton<PlaneProj>.Instance.WorldToNavmesh(originalPosition);
		}
	}

	private Vector3 InverseResolveTransform(Vector3 originalPosition)
	{
		if (useWorldPosition)
		{
			return originalPosition;
		}
		else
		{
			return Singleton<PlaneProj>.Instance.NavmeshToWorld(originalPosition);
		}
	}

	/// <summary>
	/// Maps 0..1 time to 0..1 progress. An end key gets slope 0 when that end has an ease and π/4
	/// otherwise. Each ease also adds a middle key at half its value, e.g. a 1 s ease-in on a 4 s
	/// clip adds (0.25, 0.125) and a 1 s ease-out adds (0.75, 0.875).
	/// </summary>
	private void CreateAnimationCurve()
	{
		theCurve = new AnimationCurve ();
		Keyframe key;
		key = new Keyframe();
		key.time = 0f;
		key.value = 0f;
		if (clip.easeInDuration > 0) {
			key.outTangent = 0;
		} else {
			key.outTangent = Mathf.PI / 4;
		}
		theCurve.AddKey(key);
		key = new Keyframe();
		key.time = 1f;
		key.value = 1f;
		if (clip.easeOutDuration > 0) {
			key.inTangent = 0;
		} else {
			key.inTangent = Mathf.PI / 4;
		}
		theCurve.AddKey(key);

		if (clip.easeInDuration > 0) {
			key = new Keyframe();
			key.time = (float)(clip.easeInDuration / clip.duration);
			key.value = (float)((clip.easeInDuration / clip.duration) / 2);
			key.outTangent = Mathf.PI / 4;
			key.inTangent = Mathf.PI / 4;
			theCurve.AddKey(key);
		}

		if (clip.easeOutDuration > 0) {
			key = new Keyframe();
			key.time = (float)(1 - (clip.easeOutDuration / clip.duration));
			key.value = (float)(((1 - (clip.easeOutDuration / clip.duration)) + 1) / 2);
			key.outTangent = Mathf.PI / 4;
			key.inTangent = Mathf.PI / 4;
			theCurve.AddKey (key);
		}
	}

	/// <summary>
	/// Ratio 0 returns the first corner and ratio 1 the last. Otherwise the first segment whose end
	/// ratio reaches the ratio is interpolated, e.g. with segments 3 and 1 long, ratio 0.5 lands
	/// 0.5/0.75 ≈ 0.67 along the first segment. nextCorner receives that segment's end, and
	/// Vector3.zero is returned when GetPath gives no path.
	/// </summary>
	public Vector3 PositionOnPathForRatio(float ratio, out Vector3 nextCorner) {
		nextCorner = Vector3.zero;
		var path = GetPath ();
		if (path == null)
			return Vector3.zero;

		float currentLength = 0;

		// Position A
		if (ratio == 0)
		{
			nextCorner = path.corners.Last();
			return path.corners[0];
		}

		// Position B
		if (ratio == 1)
		{
			nextCorner = path.corners.Last();
			return path.corners.Last();
		}

		for (int i = 1; i < path.corners.Length; i++)
		{
			var currentSegmentLength = (path.corners[i] - path.corners[i-1]).magnitude;

			float ratioBefore = currentLength / pathLength;
			float ratioAfter = (currentLength + currentSegmentLength) / pathLength;

			if (ratioAfter >= ratio)
			{
				float localRatio = Mathf.InverseLerp(ratioBefore, ratioAfter, ratio);
				nextCorner = path.corners [i];
				return Vector3.Lerp(path.corners[i-1], path.corners[i], localRatio);
			}

			currentLength += currentSegmentLength;
		}
		return Vector3.zero;
	}
}
