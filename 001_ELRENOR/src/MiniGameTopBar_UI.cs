/*
 * Wraps the minigame timer and an objective panel shown above it. InitWithTimes passes the heart
 * times to the timer. On the player's first run of this minigame it also shows the objective
 * briefly without a click. Later clicks show the objective through a separate bool-driven
 * animation.
 */
using System.Collections;
using ELRENOR;
using TMPro;
using UnityEngine;

public class MiniGameTopBar_UI : ELRENORMono
{
	[SerializeField] private MiniGameTimer_UI timer_UI;
	[SerializeField] private TextMeshProUGUI objectiveTextField;
	[SerializeField] private Animator objectiveAnimator;
	[SerializeField] private float objectiveShowTime;

	private int timeLeft;
	/// <summary>
	/// Holds a value while a show-and-hide sequence runs, so ShowObjective refuses to start a
	/// second one; each coroutine clears it when it finishes.
	/// </summary>
	private Coroutine objectivePanelCoroutine;

	private MiniGameWindow ownerMninigameWindow;

	public void InitWithTimes(int[] heartTimes, int totalTime, MiniGameWindow ownerWindow)
	{
		ownerMninigameWindow = ownerWindow;
		timer_UI.InitWithHeartTimes(heartTimes, totalTime);
		if ( ownerMninigameWindow!= null &&  ownerMninigameWindow.IsPlayingForFirstTime())
		{
			objectivePanelCoroutine = StartCoroutine(ShowObjectivePanelInstaCoroutine());
		}
	}

	public void UpdateWithTimeLeft(int timeLeft)
	{
		timer_UI.UpdateWithTimeLeft(timeLeft);
	}

	public void SetObjective(string text)
	{
		objectiveTextField.text = text;
		objectiveTextField.gameObject.AddComponent<LocalizedFontOverrider>();
	}

	public void OnClick()
	{
		ShowObjective();
	}

	private void ShowObjective()
	{
		if(objectivePanelCoroutine != null)
		{
			return;
		}
		objectivePanelCoroutine = StartCoroutine(ShowObjectivePanelCoroutine());
	}

	private IEnumerator ShowObjectivePanelCoroutine()
	{
		objectiveAnimator.SetBool("open", true);
		yield return new WaitForSeconds(objectiveShowTime);
		objectiveAnimator.SetBool("open", false);
		objectivePanelCoroutine = null;
	}

	/// <summary>
	/// Trigger-based variant, started only for the automatic first-play display; the click path
	/// drives the "open" bool instead.
	/// </summary>
	private IEnumerator ShowObjectivePanelInstaCoroutine()
	{
		objectiveAnimator.SetTrigger("Show");
		yield return new WaitForSeconds(objectiveShowTime);
		objectiveAnimator.SetTrigger("Hide");
		objectivePanelCoroutine = null;
	}
}
