/*
 * Fades a CanvasGroup out when startUiFade is raised and back in on tellStoryFinished, relative to
 * the alpha the group had at Awake.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class TellStoryUIFader : ELRENORMono
{		
	[SerializeField]
	private int fadeDuration = 500;
	
	[SerializeField]
	private bool debug;

	private CanvasGroup canvasGroup;
	
	private float originalAlpha;
	
	protected void Awake()
	{
		canvasGroup = gameObject.GetComponent<CanvasGroup>();
		originalAlpha = canvasGroup.alpha;
	}

	private void OnEnable()
	{
		using (GameEventSystem.Context(this))
		{
			var handler = GameEventSystem.Events;
			
	        handler.startUiFade.AddListener(OnTellStoryStarted);
	        handler.tellStoryFinished.AddListener(OnTellStoryFinished);
		}
	}
	
	private void OnDisable()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	private void OnTellStoryFinished()
	{
		StopAllCoroutines();
		StartCoroutine(Fade(0, 1));
	}

	private void OnTellStoryStarted()
	{		
		StopAllCoroutines();
		StartCoroutine(Fade(1, 0));
	}
	
	/// <summary>
	/// Runs on real time, so time scale does not slow it. With originalAlpha 0.8 and fadeDuration
	/// 500, a fade out goes from 0.8 to 0 over 0.5 s. A new fade stops a running one and restarts
	/// from its own start value.
	/// </summary>
	private IEnumerator Fade(float startAlpha, float endAlpha)
	{
		var timeStart = Time.realtimeSinceStartup;
		var endTime = timeStart + fadeDuration/1000.0f;
		
		startAlpha *= originalAlpha;
		endAlpha *= originalAlpha;
		
		while(Time.realtimeSinceStartup < endTime)
		{
			var f = Mathf.InverseLerp(timeStart, endTime, Time.realtimeSinceStartup);
			canvasGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, f);
			
			if (debug)
				Debug.Log("Fade ".InColor(Color.magenta) + name + " " + canvasGroup.alpha);
			yield return null;
		}
		
		canvasGroup.alpha = endAlpha;
	}
}
