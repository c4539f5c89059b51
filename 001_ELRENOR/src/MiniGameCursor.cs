/*
 * Moves a transform toward a target at a fixed speed on each Update call, keeping the transform's
 * own z. SetDirectPosition jumps there instead.
 */
using System;
using UnityEngine;

[Serializable]
public struct MiniGameCursor
{

	[SerializeField]
	private Transform transform;
	[SerializeField]
	private float speed;


	private Vector3 target;


	/// <summary>
	/// Call this first: otherwise target keeps its zero default and Update drags the transform
	/// toward the origin.
	/// </summary>
	public void Init()
	{
		if (transform == null)
		{
			return;
		}
		target = transform.position;
	}


	/// <summary>
	/// Sets the target position, moves with the specified speed afterwards.
	/// </summary>
	public void SetTargetPosition(Vector3 position)
	{
		target = position;
		target.z = transform.position.z;
	}


	public void Update(float deltaTime)
	{
		if (transform == null)
		{
			return;
		}
		Vector3 transformPosition = transform.position;
		Vector3 direction = target - transformPosition;
		float distance = direction.magnitude;
		// Within 0.01 units nothing moves. A step longer than the remaining distance snaps to the
		// target: speed 5 and deltaTime 0.02 give a 0.1 step, so a point 0.05 away snaps.
		if (distance < 0.01f)
		{
			return;
		}
		direction /= distance;
		float speedDistance = speed*deltaTime;
		if (speedDistance > distance)
		{
			transform.position = target;
		} else
		{
			transform.position = transformPosition + direction*speedDistance;
		}
	}

	/// <summary>
	/// Sets the direct position. (No movement)
	/// </summary>
	public void SetDirectPosition(Vector3 point)
	{
		point.z = transform.position.z;
		transform.position = point;
	}
}
