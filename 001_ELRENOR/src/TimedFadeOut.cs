/*
 * Holds a UI element for stayTime, then fades its RectTransform's alpha to zero with LeanTween
 * over fadeOutTime, and can destroy the object afterwards. With playOnStart off, StartFadeOut has
 * to be called; each call starts another timer.
 */
using System.Collections;
using UnityEngine;

public class TimedFadeOut : MonoBehaviour
{
    [SerializeField] private bool destroyOnFadeOut;
    [SerializeField] private bool playOnStart = true;
    [SerializeField] private float stayTime = 2;
    [SerializeField] private float fadeOutTime = 1;


    // Use this for initialization
    void Start()
    {
        if (playOnStart)
        {
            StartFadeOut();
        }
    }

    public void StartFadeOut()
    {
        StartCoroutine(ProcessCoroutine());
    }

    private IEnumerator ProcessCoroutine()
    {
        yield return new UnityEngine.WaitForSeconds(stayTime);
        LeanTween.alpha(GetComponent<RectTransform>(), 0, fadeOutTime);
        if (destroyOnFadeOut)
        {
            // The extra 0.1 s lets the fade finish before the object is destroyed.
            Destroy(gameObject, fadeOutTime + 0.1f);
        }
    }
}
