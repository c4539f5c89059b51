/*
 * Hint whose target button comes from tutorial events. A request stores the button, and since the
 * appearance time is 0 the hint wants to show at once. A close request or a skipped cinematic
 * clears the button and asks the hint manager to hide it. All listeners registered under this
 * context in OnEnable are removed in OnDisable.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

public class TutorialHint : GameHint
{
	GameButton currentButton;
	int _priority = 100;

	public override int Priority
	{
		get { return _priority; }
	}

	protected override int showHintAtLevelTime
	{
		get
		{
			return 0;
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();

		using (var context = GameEventSystem.Context(this))
		{
			// The context object itself is used as the event holder for registration.
			var activeEvents = (EventHolder)context;

			activeEvents.tutorialHintRequested.AddListener(OnTutorialHintRequested);
			activeEvents.tutorialHintCloseRequest.AddListener(OnTutorialHintCloseRequest);
			activeEvents.cinematicSkipped.AddListener(OnCinematicSkipped);
		}
	}

	void OnCinematicSkipped()
	{
		Close();
	}

	void OnTutorialHintCloseRequest()
	{
		Close();
	}

	private void Close()
	{
		currentButton = null;
		Singleton<HintManager>.Instance.RequestHideHint(this);
	}

	public override void OnDisable()
	{
		base.OnDisable();

		GameEventSystem.UnregisterFromAllEvents(this);
	}

	/// <summary>
	/// A new request replaces the current button without requesting a hide first.
	/// </summary>
	void OnTutorialHintRequested(GameButton arg0)
	{
		currentButton = arg0;
	}

	public override bool WantToShowHint()
	{
		return currentButton != null;
	}

	public override GameButton GetGameButtonHint()
	{
		return currentButton;
	}
}
