/*
 * Blinks a UI element by chaining LeanTween alpha tweens, each started from the previous tween's
 * completion callback. Each chain runs six tweens of effectSpeed each, so effectSpeed is the
 * length of one step and a whole blink lasts six times that.
 */
using UnityEngine;


public static class StaticLeanTweenUIBlinker
{
	public static void Effect(RectTransform rt, float effectSpeed, float startValue = 0.0f)
	{
		// A start of 0 blinks toward 1; any other start blinks toward 0.
		float endValue = startValue == 0.0f ? 1.0f : 0.0f;
			
		Effect(rt, effectSpeed,startValue,endValue);
	}
	/// <summary>
	/// Starts by tweening toward endValue, so after three round trips the element rests at
	/// startValue.
	/// </summary>
	public static void EffectPingPong(RectTransform rt, float effectSpeed, float startValue, float endValue)
	{
		LeanTween.alpha(rt, endValue, effectSpeed).setOnComplete(() =>
		{
			LeanTween.alpha(rt, startValue, effectSpeed).setOnComplete(() =>
			{
				LeanTween.alpha(rt, endValue, effectSpeed).setOnComplete(() =>
				{
					LeanTween.alpha(rt, startValue, effectSpeed).setOnComplete(() =>
					{
						LeanTween.alpha(rt, endValue, effectSpeed).setOnComplete(() =>
						{
							LeanTween.alpha(rt, startValue, effectSpeed);
						});
					});
				});
			});
		});
	}

	/// <summary>
	/// Starts by tweening to startValue, so the element ends at endValue.
	/// </summary>
	public static void Effect(RectTransform rt, float effectSpeed, float startValue, float endValue)
	{
		LeanTween.alpha(rt, startValue, effectSpeed).setOnComplete(() =>
		{
			LeanTween.alpha(rt, endValue, effectSpeed).setOnComplete(() =>
			{
				LeanTween.alpha(rt, startValue, effectSpeed).setOnComplete(() =>
				{
					LeanTween.alpha(rt, endValue, effectSpeed).setOnComplete(() =>
					{
						LeanTween.alpha(rt, startValue, effectSpeed).setOnComplete(() =>
						{
							LeanTween.alpha(rt, endValue, effectSpeed);
						});
					});
				});
			});
		});
	}
}
