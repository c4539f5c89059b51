/*
 * A tutorial button that polls mouse clicks itself. Once a hint balloon names its GameObject, it
 * shows a spot highlight. A click on its hitboxes while requested closes the hint, skips the
 * dialog, plays the click sound and removes the highlight.
 */
using ELRENOR;
using UnityEngine;

public class TutorialGameButton : GameButton
{
	[SerializeField] private SpotHighlight spotHighlightPrefab;

	private bool isRequested;

	private Pointable _pointable;
	public Pointable Pointable
	{
		get
		{
			// Looked up on first use and cached after that.
			if (_pointable == null) {
				_pointable = GetComponent<Pointable>();
			}
			return _pointable;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		GameEventSystem.Events.tutorialHintBalloonOpened.AddListener(OnTutorialBalloonOpened, this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	public bool test;
	
	/// <summary>
	/// Setting test turns click polling off. Every hit raises gameButtonClicked, whether the button
	/// was requested or not.
	/// </summary>
	private void Update () {
		if (test) return;
		if (Input.GetMouseButtonDown(0)){
			var clickWorld =Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if (Pointable.HitboxesContainPoint(clickWorld)){
				OnButtonPressed();
				GameEventSystem.Events.gameButtonClicked.Invoke(this);
			}
			
		}
	}

	private void OnTutorialBalloonOpened(string arg0)
	{
		// A balloon naming another object leaves isRequested as it was. The highlight is built
		// only while none exists, so it is never duplicated.
		if (arg0== gameObject.name) isRequested = true;

		if(isRequested && spotHighlightPrefab != null && spotHighlightCanvasRect == null) 
		{
			var canvas = PlaneProjHelper.AddWorldCanvas(new Vector3(transform.position.x + 0.35f, transform.position.y - 0.3f, -17), false, false);
			canvas.sortingOrder = 499;
			spotHighlightCanvasRect = canvas.GetComponent<RectTransform>();
			
			var buttonHighlight = Instantiate(spotHighlightPrefab, spotHighlightCanvasRect);
			buttonHighlight.Init(Vector2.zero, new Vector2(400, 400));
		}
	}

	private RectTransform spotHighlightCanvasRect;
	public void OnButtonPressed()
	{
		if (isRequested)
		{
			GameEventSystem.Events.tutorialHintCloseRequest.Invoke();
			isRequested = false;
			GameEventSystem.Events.dialogSkipped.Invoke();
			SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.tutorialBalloonClick, audioMixerGroup);
			if (spotHighlightCanvasRect != null) 
				Destroy(spotHighlightCanvasRect.gameObject);
		}
	}
}
