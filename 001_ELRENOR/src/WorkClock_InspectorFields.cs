/*
 * Shows the same filling clock as the gameplay version but times itself: Awake takes the current
 * level time as the start and adds the Inspector delay for the end. The object is destroyed once
 * that time passes or when the outro starts.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class WorkClock_InspectorFields : ELRENORMono{
	[SerializeField] Image filledImage;
	[SerializeField] GameObject clockPointer;
	[SerializeField] int delay;
	int startTime, endTime;

	void Awake()
	{
		// Times are captured in Awake, so the countdown runs from creation rather than from each
		// enable.
		startTime = LevelScheduler.levelTime;
		endTime = startTime + delay;

		using (GameEventSystem.Context(this))
		{
			var events = GameEventSystem.Events;
			events.outroStarted.AddListener(HideBalloon);
		}
	}

	void Update()
	{
		if (LevelScheduler.levelTime>= this.endTime)
		{
			Destroy(this.gameObject);
			return;
		}

		// InverseLerp is clamped to 0..1; e.g. start 100, delay 50 and time 125 give 0.5.
		var fillAmount = Mathf.InverseLerp(startTime, endTime, LevelScheduler.levelTime);
		this.filledImage.fillAmount = fillAmount;
		this.clockPointer.transform.eulerAngles = new Vector3(0, 0, (-360) * fillAmount);
	}

	void HideBalloon(bool started)
	{
		Destroy(this.gameObject);
	}
}
