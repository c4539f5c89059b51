/*
 * Runs the splash sequence from SplashScreenParameters under this object's transform. Start builds
 * a full-size background image, then a coroutine shows each splash in list order, fading it in and
 * out with DOTween and optionally zooming, and calls LoadFirstScene at the end; Update can cut
 * this short with a click or tap when skipping is enabled.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SplashscreenManager : ELRENOR.ELRENORMono
{
    Image bgImage;

    void Start()
    {
        Sprite bgSprite = null;
        // For the color background the image gets no sprite and only its color is set.
        if (ELRENOR.ScriptableObjectSingleton<SplashScreenParameters>.Instance.backgroundType == SplashScreenParameters.eSplashScreenBackgroundType.sprite)
            bgSprite = ELRENOR.ScriptableObjectSingleton<SplashScreenParameters>.Instance.backgroundSprite;

        bgImage = CreateImage(bgSprite, "background", true);
        if (ELRENOR.ScriptableObjectSingleton<SplashScreenParameters>.Instance.backgroundType == SplashScreenParameters.eSplashScreenBackgroundType.color)
            bgImage.color = ELRENOR.ScriptableObjectSingleton<SplashScreenParameters>.Instance.backgroundColor;

        StartCoroutine(DisplayImages());
    }

    Image CreateImage(Sprite sprite, string name = "", bool fullscreen = true)
    {
        GameObject obj = new GameObject();
        // Splash images pass an empty name and so are named after their sprite.
        obj.name = string.IsNullOrEmpty(name) ? sprite.name : name;
        Image image = obj.AddComponent<Image>();
        RectTransform rt = obj.GetComponent<RectTransform>();
        image.sprite = sprite;
        image.preserveAspect = true;
        obj.transform.SetParent(transformCached, false);
        // Fullscreen stretches the anchors over the whole parent with zero offsets, and
        // preserveAspect keeps the sprite's proportions inside; otherwise the image keeps default
        // anchors at the sprite's native size.
        if (fullscreen)
        {
            rt.anchorMin = new Vector2(0f, 0f);
            rt.anchorMax = new Vector2(1f, 1f);
            rt.offsetMax = new Vector2(0f, 0f);
            rt.offsetMin = new Vector2(0f, 0f);
        }
        else
        {
            image.SetNativeSize();
        }
        return image;
    }

    IEnumerator DisplayImages()
    {
        yield return new WaitForSeconds(0.1f);
        foreach (SplashScreenParameters.Splash splash in ELRENOR.ScriptableObjectSingleton<SplashScreenParameters>.Instance.splashs)
        {
            // Each splash's background color replaces the one set in Start, and also tints a
            // sprite background.
            bgImage.color = splash.backgroundColor;
            Image splashImg = CreateImage(splash.sprite, string.Empty, splash.imageMode == SplashScreenParameters.eSplashScreenImageMode.fullscreen);
            float duration = splash.duration;
            splashImg.color = new Color(splashImg.color.r, splashImg.color.g, splashImg.color.b, 0f);
            if (splash.zoom > 0f)
            {
                // Zoom 0.5 gives a scale of 1.25, reached over the full duration; Lerp clamps, so
                // values above 1 stop at 1.5.
                float scale = Mathf.Lerp(1f, 1.5f, splash.zoom);
                splashImg.transform.DOScale(new Vector3(scale, scale, 1f), duration);
            }
            // Timing for duration 5: fade in over 1s, hold until 4s, fade out over 1s, then wait
            // that 1s, giving 5s per splash.
            splashImg.DOFade(1f, duration * 0.2f);
            yield return new WaitForSeconds(duration * 0.8f);
            splashImg.DOFade(0f, duration * 0.2f);
            yield return new WaitForSeconds(duration * 0.2f);
        }
        LoadFirstScene();
    }

    void Update()
    {
        if (ELRENOR.ScriptableObjectSingleton<SplashScreenParameters>.Instance.canTapToSkip && Input.GetMouseButtonDown(0))
        {
            // Stopping the coroutine ends the sequence before LoadFirstScene is called directly.
            StopAllCoroutines();
            LoadFirstScene();
        }
    }

    /// <summary>
    /// Called at the end of the sequence or on skip; it is empty here, so any scene change comes
    /// from an override.
    /// </summary>
    protected virtual void LoadFirstScene()
    {
    }
}
