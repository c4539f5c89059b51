/*
 * Fades a hotel exterior made of sprites and tinted material renderers in and out by changing
 * alpha over fadeTime seconds. Show activates the object before any fade. Hide deactivates it only
 * after the fade-out reaches zero. A second list of objects is switched on or off at once, without
 * fading.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

public class HotelExterior : MonoBehaviour
{
    [SerializeField] private List<SpriteRenderer> spriteRenderers;
    [SerializeField] private List<Renderer> renderers;
    [SerializeField] private List<GameObject> objectsToDeactivate;

    [SerializeField] private string tintColorParamName = "_TintColor";
    [SerializeField] private float fadeTime = 0.5f;

    public void Show(bool insta = false)
    {
        gameObject.SetActive(true);
        // Stops a running FadeOut, which would otherwise deactivate the object after it has been
        // shown.
        StopAllCoroutines();

        if(insta)
        {
            SetAlpha(1f);
        }
        else
        {
            StartCoroutine(FadeIn());
        }

        SetObjectsActive(true);
    }

    public void Hide(bool insta = false)
    {
        if (insta)
        {
            SetAlpha(0f);
            gameObject.SetActive(false);
        }
        else
        {
            StartCoroutine(FadeOut());
        }

        SetObjectsActive(false);
    }

    IEnumerator FadeIn()
    {
        gameObject.SetActive(true);
        // With fadeTime 0.5 the speed is 2, so alpha climbs from 0 to 1 in about half a second of
        // frames.
        float fadeSpeed = 1f / fadeTime;
        float alpha = 0f;
        SetAlpha(alpha);
        while (alpha < 1f)
        {
            alpha += fadeSpeed * Time.deltaTime;
            SetAlpha(alpha);
            yield return null;
        }

        // The last step can overshoot 1, so the exact value is set once the loop ends.
        SetAlpha(1f);
    }

    IEnumerator FadeOut()
    {
        float fadeSpeed = 1f / fadeTime;
        float alpha = 1f;
        SetAlpha(alpha);
        while (alpha > 0f)
        {
            alpha -= fadeSpeed * Time.deltaTime;
            SetAlpha(alpha);
            yield return null;
        }

        SetAlpha(0f);
        // Deactivating the object here ends the coroutine after the alpha has reached zero.
        gameObject.SetActive(false);
    }

    void SetAlpha(float alpha)
    {
        foreach (SpriteRenderer sr in spriteRenderers)
        {
            // Only alpha changes; each sprite keeps its RGB.
            sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha);
        }

        foreach (Renderer renderer in renderers)
        {
            // Reads and writes the color property named by tintColorParamName on the renderer's
            // material, keeping its RGB and changing only alpha.
            Color color = renderer.material.GetColor(tintColorParamName);
            color.a = alpha;
            renderer.material.SetColor(tintColorParamName, color);
        }
    }

    void SetObjectsActive(bool active)
    {
        foreach (GameObject obj in objectsToDeactivate)
        {
            obj.SetActive(active);
        }
    }
}
