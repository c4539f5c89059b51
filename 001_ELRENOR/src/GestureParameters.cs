/*
 * Holds one gesture's settings. The gestureType flag decides which field groups apply, and each
 * Is* property tests it against a group mask. Each mask ORs the GestureType bits of its group. One
 * type can fall into several groups, so LoopCircle is both loop and circle.
 */
using System;
using ELRENOR;
using UnityEngine;

[Serializable]
public class GestureParameters
{
	const GestureType Loop = GestureType.LoopSwipe | GestureType.LoopCircle;
	const GestureType Circle = GestureType.SingleCircle | GestureType.LoopCircle | GestureType.GaugeCircle;
	const GestureType Swipe = GestureType.SingleSwipe | GestureType.LoopSwipe | GestureType.GaugeSwipe | GestureType.SliderSwipe;
	const GestureType Gauge = GestureType.GaugeSwipe | GestureType.GaugeCircle | GestureType.GaugeTouch;

	/// <summary>
	/// These integers equal the masks above: Loop is 2|8 = 10, Circle is 4|8|32 = 44, Swipe is
	/// 1|2|16|128 = 147, and Gauge is 16|32|64 = 112.
	/// </summary>
	const int LoopInt = 10;
	const int CircleInt = 44;
	const int SwipeInt = 147;
	const int GaugeInt = 112;

	[FieldSelector]
	public GestureType gestureType = GestureType.SingleSwipe;


	[SelectedField(LoopInt)]
	[Range(1, 10)]
	public int repeatCount = 1;


	[SelectedField(CircleInt)]
	public CircleDirection circleDirection;


	[SelectedField(CircleInt)]
	[Range(0, 359)]
	public int startAngle = 0;


	[SelectedField(SwipeInt)]
	public SwipeDirection swipeDirection;


	[SelectedField(SwipeInt)]
	public bool arbitraryAngle = false;


	[SelectedField(SwipeInt)]
	public float angle;


	[SelectedField(GaugeInt)]
	public float decreaseSpeed = 0.5f;


	[SelectedField(GaugeInt)]
	public AnimationCurve increaseCurve;


	[SelectedField(-1)]
	public AnimationClip heroAnimation;


	[SelectedField(-1)]
	public AnimationProgressType animationProgress;


	[SelectedField(-1)]
	[Range(0.1f, 1.0f)]
	public float gameTolerance = 0.8f;


	[SelectedField(-1)]
	public SFX sfx;


	/// <summary>
	/// True when any bit of the group is set, so None (0) makes every Is* property false.
	/// </summary>
	public bool IsLoop => (gestureType & Loop) > 0;

	public bool IsCircle => (gestureType & Circle) > 0;

	public bool IsSwipe => (gestureType & Swipe) > 0;
	
	public bool IsGauge => (gestureType & Gauge) > 0;

    /// <summary>
    /// GaugeTouch is also in the Gauge mask, so IsTouch implies IsGauge.
    /// </summary>
    public bool IsTouch => (gestureType & GestureType.GaugeTouch) > 0;


    public enum AnimationProgressType
	{
		Global,
		Local,
		Time
	}
}
