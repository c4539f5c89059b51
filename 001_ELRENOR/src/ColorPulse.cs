/*
 * Pulses a list of Images between two colors in Update, using a time value run through PingPong
 * and a shaping curve. Pulsing starts on enable, after a delay, or on call, and ends after a set
 * count unless it is infinite. Stopping returns the images to the start color, either at once or
 * by a tween.
 */
using System.Collections.Generic;
using ColorUtility = UnityEngine.ColorUtility;
using UnityEngine;
using UnityEngine.UI;

public class ColorPulse : MonoBehaviour
{
    [SerializeField] private bool playOnEnable, playDelayed, alphaOnly = false;
    private bool pulsing;
    [SerializeField] private Color fromColor, toColor;
    [SerializeField] private bool infinitePulse = false;
    [SerializeField] private List<Image> images;
    [SerializeField] private int pulseCount = 3;
    [SerializeField] private float speed = 1, delay = 1;
    private float t;
    [SerializeField] private AnimationCurve pulseCurve = AnimationCurve.Linear(0,0,1,1);

    public Color FromColor { get { return fromColor; } set { fromColor = value; } }
    public Color ToColor { get { return toColor; } set { toColor = value; } }
    public float Speed { get { return speed; } set { speed = value; } }
    public bool Pulsing { get { return pulsing; } }

    private void OnEnable()
    {
        if (playOnEnable)
            StartPulse();

        // Both flags may be set; the delayed call then does nothing because StartPulse returns
        // while already pulsing.
        if (playDelayed)
            Invoke("StartPulse", delay);
    }

    public void StartPulse()
    {
        if (pulsing)
            return;

        pulsing = true;
        SetColor(fromColor);
        t = 0;
    }

    public void StopPulse(bool fade = false)
    {
        if (!pulsing)
            return;

        pulsing = false;

        if (fade)
            TweenColor(FromColor);
        else
            SetColor(FromColor);
    }

    void Update()
    {
        if (pulsing)
        {
            t += Time.deltaTime * speed;
            SetColor(Color.Lerp(fromColor, toColor, pulseCurve.Evaluate(Mathf.PingPong(t, 1))));

            if (!infinitePulse)
            {
                // Each pulse is two units of t, so pulseCount 3 at speed 1 ends after about 6
                // seconds and snaps back to fromColor.
                if (t >= pulseCount * 2)
                {
                    pulsing = false;
                    SetColor(fromColor);
                }
            }
        }
    }

    private void SetColor(Color col)
    {
        foreach (var i in images)
        {
            if (alphaOnly)
                col = new Color(i.color.r, i.color.g, i.color.b, col.a);

            i.color = col;
        }
    }

    private void TweenColor(Color col, float time = 0.3f)
    {
        foreach (var i in images)
        {
            LeanTween.color(i.GetComponent<RectTransform>(), col, time);
        }
    }
}
