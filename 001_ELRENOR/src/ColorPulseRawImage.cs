/*
 * Pulses a set of RawImages between two colors each frame, using a ping-pong timer shaped by an
 * animation curve. StartPulse resets the timer and sets the start color. Update advances t by
 * speed and turns PingPong(t, 1) through pulseCurve into the lerp factor. It stops after
 * pulseCount round trips unless infinitePulse is set. With alphaOnly, each image keeps its own RGB
 * and takes only the alpha.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ColorPulseRawImage : MonoBehaviour
{
	[SerializeField] private bool playOnEnable;
	[SerializeField] private bool playDelayed;
	[SerializeField] private bool alphaOnly;
	[SerializeField] private Color fromColor;
	[SerializeField] private Color toColor;
	[SerializeField] private int pulseCount = 3;
	[SerializeField] private bool infinitePulse;
	[SerializeField] private float speed = 1;
	[SerializeField] private float delay = 1;
	[SerializeField] private AnimationCurve pulseCurve = AnimationCurve.Linear(0, 0, 1, 1);
	[SerializeField] private List<RawImage> images;
	public Color FromColor
	{
		get { return fromColor; }
		set { fromColor = value; }
	}

	public Color ToColor {
		get { return toColor; }
		set { toColor = value; }
	}

	public float Speed
	{
		get { return speed; }
		set { speed = value; }
	}

	public bool Pulsing
	{
		get { return pulsing; }
	}


	bool pulsing;
	float t;

	void OnEnable()
	{
		if (playOnEnable) StartPulse();
		// StartPulse returns early while pulsing, so if both flags are set the delayed call does
		// not restart the pulse.
		if (playDelayed) Invoke("StartPulse", delay);
	}

	public void StartPulse()
	{
		if (pulsing) return;
		pulsing = true;
		SetColor(fromColor);
		t = 0;
	}

	public void StopPulse(bool fade = false)
	{
		if (!pulsing) return;
		pulsing = false;
		// With fade, LeanTween eases each image's RectTransform back to FromColor over 0.3 seconds
		// instead of snapping.
		if (fade) TweenColor(FromColor);
		else SetColor(FromColor);
	}

	void Update()
	{
        if (!pulsing) return;

        t += Time.deltaTime * speed;
        SetColor(Color.Lerp(fromColor, toColor, pulseCurve.Evaluate(Mathf.PingPong(t, 1))));

        if (infinitePulse) return;

        // One pulse is a trip from 0 to 1 and back, which is 2 units of t. With pulseCount 3 the
        // pulse ends at t = 6, that is after 6 / speed seconds.
        if (t >= pulseCount * 2) {
            pulsing = false;
            SetColor(fromColor);
        }
	}

	void SetColor(Color col)
	{
		foreach (RawImage image in images) {
			if (alphaOnly) {
				// Only the alpha of the requested color is used; the RGB comes from each image's
				// current color.
				col = new Color(image.color.r, image.color.g, image.color.b, col.a);
			}
			image.color = col;
		}
	}

	void TweenColor(Color col, float time = 0.3f)
	{
		foreach (RawImage image in images) {
			LeanTween.color(image.GetComponent<RectTransform>(), col, time); 
		}
	}
}
