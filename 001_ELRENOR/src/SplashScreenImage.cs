/*
 * Shows a sprite as a timed splash and then invokes a callback. In animated mode the animated
 * image grows from startSize to endSize along a curve while fading in, holds for stayTime and
 * fades out; otherwise the fullscreen image only fades in, holds and fades out. Fades and scaling
 * are driven by Time.time each frame and finish by writing the exact final value.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SplashScreenImage : MonoBehaviour
{
    [Header("scaling")]
    public Vector2 endSize;
    public float  scaleTime;
    public Vector2 startSize;

    [Header("fading")]
    public float fadeInTime;
    public float fadeOutTime;

    [Header("general")]
    public bool  animate;
    public float stayTime;

    [SerializeField] private Image imageAnimated;
    [SerializeField] private Image imageFullscreen;

    public           AnimationCurve curve;
    [HideInInspector]
    public           Sprite         sprite;
    private          Action         callback;

    /// <summary>
    /// The sprite must be assigned before this call; it is copied into both the animated and the
    /// fullscreen image.
    /// </summary>
    public void ShowSplash(Action callback)
    {
        imageAnimated.sprite = sprite;
        imageFullscreen.sprite = sprite;
        this.callback        = callback;

        ActivateImage();
        StartCoroutine(ShowSplash());
    }

    private void ActivateImage()
    {
        this.gameObject.SetActive(true);

        imageAnimated.enabled   = animate;
        // Exactly one of the two images is enabled, matching the mode the ShowSplash coroutine
        // will run.
        imageFullscreen.enabled = !animate;
    }

    private IEnumerator AnimatedSplash()
    {
        imageAnimated.rectTransform.sizeDelta = startSize;
        // Started as a separate coroutine, so the fade-in runs alongside the scale rather than
        // before it; stayTime counts from the end of the scale.
        StartCoroutine(FadeIn(imageAnimated));
        yield return ScaleIn();
        yield return new WaitForSeconds(stayTime);
        yield return FadeOut(imageAnimated);
        imageAnimated.gameObject.SetActive(false);
        callback();
    }

    private IEnumerator FadeIn(Image img)
    {
        float startTime = Time.time;
        float endTime   = startTime + this.fadeInTime;
        var   c         = img.color;
        c.a = 0.0f;

        while (Time.time < endTime)
        {
            // Alpha follows elapsed time linearly; with fadeInTime 2, alpha is 0.25 half a second
            // in. A zero duration skips the loop and lands on full opacity.
            c.a        = Mathf.InverseLerp(startTime, endTime, Time.time);
            img.color = c;
            yield return null;
        }

        c.a     = 1.0f;
        img.color = c;
    }

    private IEnumerator FadeOut(Image img)
    {
        float startTime = Time.time;
        float endTime   = startTime + this.fadeOutTime;
        var   c         = img.color;
        c.a = 1.0f;

        while (Time.time < endTime)
        {
            c.a        = 1.0f - Mathf.InverseLerp(startTime, endTime, Time.time);
            img.color = c;
            yield return null;
        }

        c.a     = 0.0f;
        img.color = c;
    }

    private IEnumerator FullscreenSplash()
    {
        yield return FadeIn(imageFullscreen);
        yield return new WaitForSeconds(stayTime);
        yield return FadeOut(imageFullscreen);
        callback();
    }

    private IEnumerator ScaleIn()
    {
        float   startTime = Time.time;
        float   endTime   = startTime + scaleTime;
        Vector2 size      = imageAnimated.rectTransform.sizeDelta;

        while (Time.time < endTime)
        {
            float t = Mathf.InverseLerp(startTime, endTime, Time.time);
            // The curve reshapes progress t from 0 to 1; with a linear curve, startSize 100x100
            // and endSize 200x200, halfway gives 150x150.
            size                                  = Vector2.Lerp(startSize, endSize, curve.Evaluate(t));
            imageAnimated.rectTransform.sizeDelta = size;
            yield return null;
        }

        imageAnimated.rectTransform.sizeDelta = endSize;
    }

    private IEnumerator ShowSplash()
    {
        if (animate) yield return AnimatedSplash();
        else yield                        return FullscreenSplash();
    }
}
