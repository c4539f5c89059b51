/*
 * Runs a whack-a-mole objective: objects pop up at free points, stay a while, hide, and repeat on
 * a timer, and clicking a shown object counts a hit. Level settings define the objects; without
 * them, one default object is built from serialized values. A shared pool of free points keeps
 * objects apart, since a point is taken on show and returned 2000 ms after it is left. Minigames
 * and the phone pause the loop, and reaching the hit target ends it as a success.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

public class WhackAMoleObjective : BaseObjective
{
	[SerializeField]
	private List<Transform> objectsPoints;

	[SerializeField]
	private Sprite defaultWhackAMoleSprite;
	
	[SerializeField]
	private GameObject whackAMoleObjectPrefab;

	[SerializeField]
	private int defaultHitCount = 4;
	[SerializeField]
	private int defaultAppearanceStartDelay = 2000;
	[SerializeField]
	private int defaultAppearanceDelay = 5000;
	[SerializeField]
	private int defaultStayTime = 2000;

	private int maxHitCount;
	private int hitCount;

	/// <summary>
	/// Rebuilt on each Initialize, so the objects are cloned again every shift.
	/// </summary>
	private List<WhackAMoleObject> whackAMoleObjects;

	private WhackAMoleObjectiveSettings objectiveSettings;

	public override int MaxCount => maxHitCount;

	protected override void Initialize()
	{
		objectiveSettings = Singleton<LevelScheduler>.Instance.CurrentLevel.ObjectiveSettings == null ? null : Singleton<LevelScheduler>.Instance.CurrentLevel.ObjectiveSettings as WhackAMoleObjectiveSettings;
		maxHitCount = objectiveSettings ? objectiveSettings.ObjectsToHitCount : defaultHitCount;

		whackAMoleObjects = new List<WhackAMoleObject>();
		if(objectiveSettings && objectiveSettings.Objects != null && objectiveSettings.Objects.Count > 0)
		{
			foreach(var waminfo in objectiveSettings.Objects)
			{
				// Clones sit beside the prefab and are activated explicitly, since a clone copies
				// the prefab's active state.
				var wamInstance = Instantiate(whackAMoleObjectPrefab, whackAMoleObjectPrefab.transform.parent);
				wamInstance.gameObject.SetActive(true);
				wamInstance.GetComponent<SpriteRenderer>().sprite = waminfo.ObjectSprite;
				var wamObject = new WhackAMoleObject(wamInstance, waminfo.AppearanceStartDelay, waminfo.AppearancesDelay, waminfo.StayTime, waminfo.AnimationShowTrigger, waminfo.AnimationHideTrigger);
				whackAMoleObjects.Add(wamObject);
			}
		}
		else
		{
			var wamInstance = Instantiate(whackAMoleObjectPrefab, whackAMoleObjectPrefab.transform.parent);
			wamInstance.SetActive(true);
			wamInstance.GetComponent<SpriteRenderer>().sprite = defaultWhackAMoleSprite;
			var wamObject = new WhackAMoleObject(wamInstance, defaultAppearanceStartDelay, defaultAppearanceDelay, defaultStayTime, "Show", "Hide");
			whackAMoleObjects.Add(wamObject);
		}

		base.Initialize();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		using (ELRENOR.GameEventSystem.Context(this))
		{
			var eventHolder = ELRENOR.GameEventSystem.Events;
			eventHolder.startOfShift.AddListener(StartOfShift);
			eventHolder.gameButtonClicked.AddListener(OnGameButtonClicked);
			// The minigame argument is discarded; minigames and the phone pause and resume the
			// objective the same way.
			eventHolder.miniGameStarted.AddListener((MiniGame m)=> PauseObjective());
			eventHolder.miniGameFinished.AddListener((MiniGame m)=> ResumeObjective());
			eventHolder.phoneOpened.AddListener(PauseObjective);
			eventHolder.phoneClosed.AddListener(ResumeObjective);
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
	}

	private void StartOfShift(LevelComposition levelCompo)
	{
		Initialize();

		foreach (var wam in whackAMoleObjects)
		{
			wam.Hide(true);
			// Each object hides instantly first, then starts its loop after its own start delay.
			wam.AppearCoroutine = StartCoroutine(AppearCoroutine(wam.AppearanceStartDelay, wam));
		}
	}

	private IEnumerator AppearCoroutine(int delay, WhackAMoleObject wamObject)
	{
		yield return new WaitForMilliseconds(delay);
		// The chosen point leaves the pool while the object stands on it, so two objects cannot
		// share it.
		var randomPoint = objectsPoints[UnityEngine.Random.Range(0, objectsPoints.Count)];
		objectsPoints.Remove(randomPoint);
		wamObject.Show(randomPoint);

		yield return new WaitForMilliseconds(wamObject.StayTime);
		wamObject.Hide();
		CustomInvoke.Invoke(this, () => { objectsPoints.Add(randomPoint); }, 2000);

		// The coroutine restarts itself with the repeat delay, and the stored handle is replaced
		// so that pausing or a hit stops the live loop.
		wamObject.AppearCoroutine = StartCoroutine(AppearCoroutine(wamObject.AppearanceDelay, wamObject));
	}

	private void OnGameButtonClicked(GameButton gameButton)
	{
		var wamObject = GetWamObject(gameButton);
		if (wamObject != null)
		{
			// A hit cuts the stay short: the point is returned later, and the loop is stopped and
			// then restarted with the repeat delay.
			if (wamObject.AppearCoroutine != null)
			{
				CustomInvoke.Invoke(this, () => { objectsPoints.Add(wamObject.CurrentPoint); }, 2000);
				StopCoroutine(wamObject.AppearCoroutine);
			}
			wamObject.OnHit();
			wamObject.AppearCoroutine = StartCoroutine(AppearCoroutine(wamObject.AppearanceDelay, wamObject));

			hitCount += 1;
			// With 4 hits required, the third hit sets the gauge to 0.75 and the fourth ends the
			// objective.
			var step = (float)hitCount / (float)MaxCount;
			gauge.SetProgress(step);

			if (hitCount == MaxCount)
			{
				End(true);
			}
		}
	}

	private WhackAMoleObject GetWamObject(GameButton gameButton)
	{
		for (int i = 0; i < whackAMoleObjects.Count; i++)
		{
			// Show enables the point's button and Hide disables it, so clicks on hidden objects
			// find no match.
			if (gameButton.enabled && whackAMoleObjects[i].GButton == gameButton)
			{
				return whackAMoleObjects[i];
			}
		}
		return null;
	}

	protected override void PauseObjective()
	{
		if(IsFinished)
			return;
		
		foreach (var wam in whackAMoleObjects)
		{
			wam.Hide(true);
			// The Contains check keeps a point the pool already holds from being added twice.
			if (wam.CurrentPoint != null && !objectsPoints.Contains(wam.CurrentPoint))
			{
				objectsPoints.Add(wam.CurrentPoint);
			}
			if (wam.AppearCoroutine != null)
			{
				StopCoroutine(wam.AppearCoroutine);
				// Nulling the handle marks the object for restart in ResumeObjective.
				wam.AppearCoroutine = null;
			}
		}

		base.PauseObjective();
	}

	protected override void ResumeObjective()
	{
		if(IsFinished)
			return;
		
		foreach (var wam in whackAMoleObjects)
		{
			if (wam.AppearCoroutine == null)
			{
				// Resumed objects wait their start delay again, not the repeat delay.
				wam.AppearCoroutine = StartCoroutine(AppearCoroutine(wam.AppearanceStartDelay, wam));
			}
		}

		base.ResumeObjective();
	}

	public override void End(bool success)
	{
		foreach (var wam in whackAMoleObjects)
		{
			wam.Hide(true);
		}

		// Stops every appearance loop so no object reappears after the end.
		StopAllCoroutines();
		base.End(success);
		if (success && progressEvents.Length > 0)
		{
			progressEvents[0].OnReachedPercentage.Invoke();
		}
	}

	private class WhackAMoleObject
	{
		public int AppearanceStartDelay;
		public int AppearanceDelay;
		public int StayTime;

		public GameButton GButton;
		/// <summary>
		/// Handle of the running appear loop, or null while paused.
		/// </summary>
		public Coroutine AppearCoroutine;
		public Transform CurrentPoint;

		private Transform objectTransfrom;
		private Animator animator;
		private SpriteRenderer spriteRenderer;
		private string animationShowTrigger;
		private string animationHideTrigger;

		public WhackAMoleObject(GameObject go, int startDelay, int delay, int stay, string animShowTrigger = "Show", string animHideTriger = "Hide")
		{
			AppearanceStartDelay = startDelay;
			AppearanceDelay = delay;
			StayTime = stay;
			objectTransfrom = go.transform;
			animationShowTrigger = animShowTrigger;
			animationHideTrigger = animHideTriger;
			animator = go.GetComponent<Animator>();
			spriteRenderer = go.GetComponent<SpriteRenderer>();
		}

		public void Show(Transform point)
		{
			CurrentPoint = point;
			objectTransfrom.position = point.position;
			GButton = point.GetComponent<GameButton>();
			// The button is taken from the point, so the clickable target moves with the object.
			if (GButton)
			{
				GButton.enabled = true;
			}
			if(animator)
			{
				animator.SetTrigger(animationShowTrigger);
			}
			else
			{
				if(spriteRenderer)
				{
					spriteRenderer.enabled = true;
				}
			}
		}

		public void Hide(bool insta = false)
		{
			if (GButton)
			{
				GButton.enabled = false;
			}
			// An instant hide skips the animator and turns off the sprite renderer directly;
			// otherwise the hide trigger is used when an animator exists.
			if(animator && !insta)
			{
				animator.SetTrigger(animationHideTrigger);
			}
			else
			{
				if(spriteRenderer)
				{
					spriteRenderer.enabled = false;
				}
			}
		}

		public void OnHit()
		{
			Hide();
		}
	}
}
