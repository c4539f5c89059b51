using System.Collections;
using UnityEngine;

/// <summary>
/// Fades its object in and out through the alpha of its CanvasGroup (one is added when the object
/// has none). A new fade stops the one running; insta, or a time of zero, sets the alpha at once.
/// </summary>
public class FadeInOut : MonoBehaviour
{
    private CanvasGroup canvasGroup;

    private CanvasGroup CanvasGroup
    {
        get
        {
            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
                if (canvasGroup == null)
                {
                    canvasGroup = gameObject.AddComponent<CanvasGroup>();
                }
            }
            return canvasGroup;
        }
    }

    public void FadeIn(float time, bool insta = false)
    {
        Fade(1f, time, insta, false);
    }

    /// <summary>
    /// With deactivate, the object is deactivated once it is transparent.
    /// </summary>
    public void FadeOut(float time, bool insta = false, bool deactivate = false)
    {
        Fade(0f, time, insta, deactivate);
    }

    private void Fade(float to, float time, bool insta, bool deactivate)
    {
        StopAllCoroutines();

        // An inactive object cannot run a coroutine, so it takes the end value at once.
        if (insta || time <= 0f || !gameObject.activeInHierarchy)
        {
            CanvasGroup.alpha = to;
            if (deactivate)
            {
                gameObject.SetActive(false);
            }
            return;
        }

        StartCoroutine(FadeCoroutine(to, time, deactivate));
    }

    private IEnumerator FadeCoroutine(float to, float time, bool deactivate)
    {
        float from = CanvasGroup.alpha;
        float elapsed = 0f;
        while (elapsed < time)
        {
            elapsed += Time.deltaTime;
            CanvasGroup.alpha = Mathf.Lerp(from, to, elapsed / time);
            yield return null;
        }

        if (deactivate)
        {
            gameObject.SetActive(false);
        }
    }
}
