/*
 * Adds this point to the shared AmbienceTracker list while enabled, and on disable removes it only
 * if the tracker has been instantiated.
 */
using ELRENOR;
using UnityEngine;

public class AmbienceSFXPoint : MonoBehaviour
{
	public Transform Transform;
	public SFX AmbienceSFX;

	void OnEnable()
	{
		AutoSingleton<AmbienceTracker>.Instance.AmbienceSFXPoints.Add(this);
	}

	void OnDisable()
	{
		if(AutoSingleton<AmbienceTracker>.HasBeenInstantiated)
			AutoSingleton<AmbienceTracker>.Instance.AmbienceSFXPoints.Remove(this);
	}
}
