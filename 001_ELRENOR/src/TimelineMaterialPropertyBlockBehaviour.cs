/*
 * Per-clip data: the material parameters a clip sets while weighted.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class TimelineMaterialPropertyBlockBehaviour : PlayableBehaviour {
	public ELRENOR.MaterialParameter[] parameters;
}
