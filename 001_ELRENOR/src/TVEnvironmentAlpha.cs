/*
 * Flickers this object's sprite alpha for as long as the coroutine runs. Each cycle takes a
 * duration from tvSpeed and a target from alphaValue, then lerps from the previous target toward
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;
using ELRENOR.Core;

public class TVEnvironmentAlpha : MonoBehaviour
{
	[MinMaxRange (0, 1)]
	public MinMaxRange tvSpeed;
	[MinMaxRange (0, 1)]
	public MinMaxRange alphaValue;
	private SpriteRenderer tvSprite;
	float lerpTime;
	float nextDuration;
	float nextAlpha;
	float previousAlpha = 1;

	private void OnEnable ()
	{
		tvSprite = GetComponent<SpriteRenderer> ();
		StartCoroutine (Blink ());
	}

	IEnumerator Blink ()
	{
		while (true)
		{
			nextDuration = tvSpeed.Value;
			nextAlpha = alphaValue.Value;
			lerpTime = 0;
			while (lerpTime < nextDuration)
			{
				lerpTime += Time.deltaTime;
				// lerpTime / nextDuration can pass 1 on the last frame, and Mathf.Lerp clamps it,
				// so the alpha never overshoots the target.
				float alpha = Mathf.Lerp (previousAlpha, nextAlpha, lerpTime / nextDuration);
				tvSprite.color = new Color (1, 1, 1, alpha);
				yield return new WaitForEndOfFrame ();
			}
			previousAlpha = nextAlpha;
		}
	}
}
