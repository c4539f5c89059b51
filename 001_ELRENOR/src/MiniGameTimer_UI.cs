/*
 * Draws the minigame countdown as a fill bar with heart markers placed along it at their trigger
 * times. InitWithHeartTimes must run first because it creates the hearts dictionary.
 * UpdateWithTimeLeft then switches off each heart once the time left drops below its time, only
 * once per heart, and announces each loss.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

public class MiniGameTimer_UI : MonoBehaviour
{
	[SerializeField] private GameObject timerHeartPrefab;
	[SerializeField] private FillImage timerFillImage;
	
	/// <summary>
	/// Keyed by heart time, so duplicate times in the input make Dictionary.Add throw.
	/// </summary>
	private Dictionary<int, HeartInfo> hearts;
	private class HeartInfo
	{
		public GameObject HeartObject;
		public bool IsActive;
		public HeartInfo(GameObject heartObject, bool isActive)
		{
			HeartObject = heartObject;
			IsActive = isActive;
		}
	}

	private int totalTime;
	private int heartsRemaining;

	public void InitWithHeartTimes(int[] heartTimes, int p_totalTime)
	{
		totalTime = p_totalTime;
		hearts = new Dictionary<int, HeartInfo>();

		RectTransform rTransform = GetComponent<RectTransform>();
		for (int i = 0; i < heartTimes.Length; i++)
		{
			int t = heartTimes[i];
			GameObject heart = Instantiate(timerHeartPrefab);
			heart.transform.SetParent(transform, false);
			// The marker's x is the time's share of the total, multiplied by the bar width; e.g. t
			// = 10000, total 30000 and width 300 give x = 100.
			heart.transform.localPosition = new Vector2((float) t / totalTime * rTransform.rect.width, 0f);
			hearts.Add(t, new HeartInfo(heart, true));
		}
		heartsRemaining = heartTimes.Length;
	}

	public void UpdateWithTimeLeft(int timeLeft)
	{
		foreach (int key in hearts.Keys)
		{
			if (key > timeLeft)
			{
				// IsActive keeps a heart from being counted, played or announced more than once.
				if (hearts[key].IsActive)
				{
					heartsRemaining--;
					hearts[key].HeartObject.transform.GetChild(0).transform.SetChildrenActive(false);
					hearts[key].IsActive = false;
					SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.MinigameLoosingHeartSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
					GameEventSystem.Events.miniGameHeartDepleted.Invoke(heartsRemaining);
				}
			}
		}

		timerFillImage.Fill((float) timeLeft / totalTime);
	}
}
