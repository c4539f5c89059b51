/*
 * Shows a work progress gauge on its own canvas, fading it in and out through a CanvasGroup and
 * filling an Image with the progress.
 */
using System;
using ELRENOR;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WorkGauge : ELRENORMono
{
	[SerializeField] private int fadingTime = 1000;
	[SerializeField] private Image progressImage;
	
	private CanvasGroup canvasGroup;

	internal Canvas Canvas;

	/// <summary>
	/// Builds the canvas, instantiates the gauge prefab under it and fades it in. canvasGroup is
	/// set only here, so a gauge not built this way shows and hides without fading.
	/// </summary>
	public static WorkGauge Create(Vector3 position, float balloonZPosition = 0)
    {
        var canvas = PlaneProjHelper.AddWorkGaugeCanvas(position, balloonZPosition);
        canvas.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        var gauge = Instantiate(ScriptableObjectSingleton<GameParameters>.Instance.workGauge, canvas.transform);
        gauge.Canvas = canvas;
        gauge.canvasGroup = gauge.GetComponent<CanvasGroup>();
        gauge.Show();
        return gauge;
    }
	
	public void Show()
	{
		gameObject.SetActive(true);
		if (canvasGroup)
		{
			StopAllCoroutines();
			StartCoroutine(GroupAlpha(0, 1, fadingTime/1000f, null));
		}
	}
	
	/// <summary>
	/// The object is reactivated first because a coroutine cannot start on an inactive object; it
	/// is deactivated again when the fade ends.
	/// </summary>
	public void Hide(bool immediate = false)
	{
		if (!canvasGroup || immediate)
		{
			gameObject.SetActive(false);
			return;
		}

		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(GroupAlpha(1, 0, fadingTime / 1000f, () => gameObject.SetActive(false)));
	}

    /// <summary>
    /// Uses scaled Time.deltaTime with fadingTime in seconds, so the default 1000 ms gives 1 s; a
    /// value of 0 or less jumps straight to endAlpha.
    /// </summary>
    private IEnumerator GroupAlpha(float startAlpha, float endAlpha, float fadingTime, Action onFinished)
    {
        canvasGroup.alpha = startAlpha;
        var time = 0f;
        while (time < fadingTime)
        {
            yield return null;
            time += Time.deltaTime;
            canvasGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, time / fadingTime);
        }
        canvasGroup.alpha = endAlpha;
        onFinished?.Invoke();
    }

	public void SetProgress(float progress)
	{
		progressImage.fillAmount = progress;
	}
}
