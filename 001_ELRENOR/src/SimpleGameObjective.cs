/*
 * Appears on a schedule and is completed by playing a SimpleGame once per appearance. Each
 * appearance pauses the schedule and shows a balloon, and clicking the balloon raises
 * objectiveClicked. A worker's Work then plays the game with this object as data provider and
 * waits until OnEndGame marks it finished and resumes the schedule. Success comes once the
 * finished count reaches MaxCount, the number of appearances.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Events;

public class SimpleGameObjective : BaseObjective, ISimpleGameDataProvider
{
	[NotNull("Missing object reference for property.")]
	[SerializeField]
	private SimpleGame simpleGame;
	[SerializeField]
	private GesturePrefab[] prefabsForGestureTypes;
	[AnchorRef(iconName = "simpleGame")]
	[SerializeField]
	public AnchorReference simpleGamePosition;
	[AnchorRef(iconName = "balloon")]
	[SerializeField]
	public AnchorReference balloonPoint;
	[Header("Appearances", order = 1000)]
	[SerializeField]
	public MultipleAppearanceParameters appearances;
	private ObjectiveBallon balloon;
	private int count;
	private bool gameFinished;
	private bool animPlayed;
	private TimedAnimation? gestureAnimation;

	public override int MaxCount => appearances.Count;

	protected override void OnEnable()
	{
		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.startOfShift.AddListener(StartOfShift);
		}
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	private void StartOfShift(LevelComposition levelCompo)
	{
		if (appearances != null)
		{
			// Removing before adding keeps Show subscribed once, even across several shifts.
			appearances.show -= Show;
			appearances.show += Show;
			StartCoroutine(appearances.Tick(levelCompo.balancing.serviceDuration));
		}
		count = 0;
		Initialize();
	}

	private void Show()
	{
		appearances.SetPause(true);
		balloon = BalloonManager.Instance.CreateObjectiveBalloon(balloonPoint.WorldPosition, this);
	}

	public void Clicked()
	{
		if (!balloon) { return; }
		GameEventSystem.Events.objectiveClicked.Invoke(this);
	}

	public override System.Collections.IEnumerator Work(CharacterBehaviour worker)
	{
		gameFinished = false;
		simpleGame.Play(this);
		while (!gameFinished)
		{
			yield return null;
		}
		count++;
		// Example: with 4 appearances, the third game sets progress to 0.75 and the fourth ends
		// with success.
		SetProgress((float)count / MaxCount);
		if (this.count == MaxCount)
		{
			End(true);
		}
	}

	public override BaseParam[] CreateStateParams()
	{
		// Closing and clearing the balloon here makes Clicked ignore further clicks until the next
		// appearance creates a new one.
		if (balloon)
		{
			balloon.Close(false);
			balloon = null;
		}
		return new BaseParam[] { new WorkOnObjectiveStateParam(this) }; // state param for Worker
	}

	public void OnStartGame()
	{
		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			GameEventSystem.Events.onGestureProgress.AddListener(OnGestureProgress);
		}
	}

	private void OnGestureProgress(BaseGesture gesture)
	{
		if (!gesture.heroAnimation.HasClip())
			return;
		Character hero = Hero.Instance.Character;
		// The first gesture with a clip starts its hero animation, and later ones only move it to
		// the gesture's progress. OnEndGame clears it, so the next game starts fresh.
		if (!gestureAnimation.HasValue)
		{
			gestureAnimation = gesture.heroAnimation;
			gestureAnimation.Value.StartPlayOn(hero);
		}
		else
		{
			gestureAnimation.Value.SetAdvance(hero, gesture.AnimProgess);
		}
	}

	public void OnEndGame(int quickActionDeadLine)
	{
		gameFinished = true;
		appearances.SetPause(false);
		gestureAnimation = null;
		// Pairs with OnStartGame, so gestures outside a game do not drive the hero.
		GameEventSystem.Events.onGestureProgress.RemoveListener(OnGestureProgress);
	}

	public void OnNewGesture(int index, BaseGesture gesture)
	{
		// Converts the world position of the anchor returned by Modulo(index) into screen
		// coordinates for the main camera.
		gesture.transform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, simpleGamePosition.Modulo(index).WorldPosition);
		animPlayed = false;
	}

	public void Randomize(System.Collections.Generic.List<int> indexes)
	{
	}

	public BaseGesture GetPrefab(GestureType paramGestureType)
	{
		// Local overrides win, the first match first; other gesture types fall back to the global
		// parameters.
		foreach (var g in prefabsForGestureTypes)
		{
			if (g.type == paramGestureType)
			{
				return g.prefabForType;
			}
		}
		return GameParameters.Instance.GetPrefabForGesture(paramGestureType);
	}

}
