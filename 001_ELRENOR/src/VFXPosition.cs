/*
 * Pairs a target transform with a particle name string.
 */
using UnityEngine;

public struct VFXPosition
{
	public Transform target;
	public string particle;

	public VFXPosition (Transform t, string p)
	{
		target = t;
		particle = p;
	}
}
