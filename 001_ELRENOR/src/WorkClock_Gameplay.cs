/*
 * Shows a clock that fills and turns its pointer as LevelScheduler.levelTime moves from StartTime
 * to EndTime, and destroys itself when EndTime is reached or the outro starts. StartTime and
 * EndTime are hidden in the Inspector, so code must set them before the first Update.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class WorkClock_Gameplay : ELRENORMono{
	[SerializeField] Image filledImage;
	[SerializeField] GameObject clockPointer;
	[HideInInspector] public int StartTime;
	[HideInInspector] public int EndTime;

	void OnEnable()
	{
		using (GameEventSystem.Context(this))
		{
			var events = GameEventSystem.Events;
			events.outroStarted.AddListener(HideBalloon);
		}
	}

	void Update()
	{
		if (LevelScheduler.levelTime>= this.EndTime)
		{
			Destroy(this.gameObject);
			return;
		}

		var fillAmount = Mathf.InverseLerp(this.StartTime, this.EndTime, LevelScheduler.levelTime);
		this.filledImage.fillAmount = fillAmount;
		// The pointer makes one full clockwise turn over the span; halfway gives fill 0.5 and -180
		// degrees.
		this.clockPointer.transform.eulerAngles = new Vector3(0, 0, (-360) * fillAmount);
	}

	void HideBalloon(bool started)
	{
		Destroy(this.gameObject);
	}
}
