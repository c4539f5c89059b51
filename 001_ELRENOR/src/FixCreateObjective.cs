/*
 * Runs a fix-or-create objective. At shift start it waits startDelay, opens an objective balloon,
 * waits waitBalloonDelay, then initializes and shows the first state object. Clicks are accepted
 * only after that. Working fills a gauge over workDuration milliseconds, switches the visible
 * state object in step with progress and hides the listed objects while work runs. Finishing shows
 * the last state, removes the gauge and ends with success; the outro deactivates the whole object.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Events;

public class FixCreateObjective : BaseObjective
{
	[Tooltip("List of game objects representing the different states of the item.\nTIP: if you don't want highlight on the last one, don't add any SimpleInstancedMaterialControl to it.")]
	[SerializeField]
	private GameObject[] states;
	[SerializeField]
	private List<GameObject> objectsToHideWhileWorking;
	
	[SerializeField]
	private bool heroLookAtCamera;
	
	/// <summary>
	/// Gates Clicked; it stays false from enable and shift start until Initialize.
	/// </summary>
	private bool balloonReady;
	
	[SerializeField, AnchorRef(iconName = "gauge")]
	public AnchorReference gaugePoint;
	
	[SerializeField, AnchorRef(iconName = "balloon")]
	public AnchorReference balloonPoint;
	
	[SerializeField, AnchorRef(iconName = "GreenArrow")]
	public AnchorReference checkmarkPoint;
	
	// Duration settings
	[SerializeField]
	private int startDelay = 1000;
	[SerializeField]
	private int workDuration = 10000;
	[SerializeField]
	private int waitBalloonDelay = 300;
	
	// Current data
	private int workedTime;
	
	private WorkGauge workGauge;
	private ObjectiveBallon balloon;
	
	public override int MaxCount
	{
		get
		{
			return 0;
		}
	}
	
	protected override void OnEnable()
	{
		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.startOfShift.AddListener(this.StartOfShift);
			// workStarting and workFinished are raised for any button, so each handler first
			// checks that the sender is this objective.
			events.workStarting.AddListener(delegate(GameButton s)
			{
				if (s == this)
				{
					ShowObjects(false);
				}
			});
			events.workFinished.AddListener(delegate(GameButton s)
			{
				if (s == this)
				{
					ShowObjects(true);
				}
			});
			events.outroStarted.AddListener(DisableObjective);
		}
		
		// init
		balloonReady = false;
		
		base.OnEnable();
	}
	
	private void DisableObjective(bool start)
	{
		gameObject.SetActive(false);
	}
	
	private void OnWorkInterrupted(GameButton button)
	{
		if (button == this)
		{
			ShowObjects(true);
		}
	}
	
	private void ShowObjects(bool show)
	{
		if (objectsToHideWhileWorking == null)
		{
			return;
		}
		
		foreach (var go in objectsToHideWhileWorking)
		{
			go.SetActive(show);
		}
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		GameEventSystem.UnregisterFromAllEvents(this);
	}
	

	private void StartOfShift(LevelComposition levelCompo)
	{
		StartCoroutine(this.DelayedStart());
	}
	
	private IEnumerator DelayedStart()
	{
		balloonReady = false;
		yield return new WaitForDurationInLevel(startDelay);

		Vector3 balloonPosition = new Vector3(balloonPoint.WorldPosition.x, balloonPoint.WorldPosition.y, gaugeWorldZPosition);
		balloon = BalloonManager.Instance.CreateObjectiveBalloon(balloonPoint.WorldPosition, this);

		yield return new WaitForDurationInLevel(waitBalloonDelay);

		Initialize();
	}

	/// <summary>
	/// Index of the visible state, with -1 meaning none yet. The setter ignores a value equal to
	/// the current one or outside the states array.
	/// </summary>
	private int _cu = -1;
	private int currentState 
	{
		set 
		{
			if (_cu == value)
			{
				return;
			}
			if (states.InRange(value))
			{
				for (int i = 0; i < states.Length; i++)
				{
					// Only the state at the new index stays active; every other state is switched
					// off.
					var enable = i == value;
					states[i].SetActive(enable);
				}
				_cu = value;
			}
		}
	}
	
	protected override void Initialize()
	{
		base.Initialize();
		balloonReady = true;
		currentState = 0;
	}

	public void Clicked()
	{
		if (!balloonReady)
		{
			return;
		}
		// objectiveClicked is raised only while work is unfinished, but the green mark is placed
		// on every accepted click when a checkmark anchor is set.
		if (workedTime < workDuration)
		{
			GameEventSystem.Events.objectiveClicked.Invoke(this);
		}
		if (checkmarkPoint != null && checkmarkPoint.anchor != null)
		{
			Vector3 greenMarkPosition = checkmarkPoint.WorldPosition
				;
			// The mark's depth is forced to 0 whatever the anchor's z is.
			greenMarkPosition.z = 0;
			Hero.Instance.CreateGreenMark(transform, greenMarkPosition, this);
		}
	}
	// start the timer (coroutine method)
	public override IEnumerator Work(CharacterBehaviour worker)
	{
		if(this.heroLookAtCamera)
		    Hero.Instance.SetLookAtCamera();
		if (checkmarkPoint != null)
		{
			Hero.Instance.RemoveGreenMark(this);
		}

		// The gauge is created on the first Work only; later calls reuse it and keep workedTime,
		// so interrupted work resumes where it stopped.
		if (!workGauge)
		{
			workGauge = WorkGauge.Create(gaugePoint.WorldPosition, gaugeWorldZPosition);
			workGauge.transform.parent.SetParent(transform, true);
			workGauge.transform.position = new Vector3(workGauge.transform.position.x, workGauge.transform.position.y, gaugeWorldZPosition);
			workGauge.SetProgress(0);
			currentState = 0;
			workedTime = 0;
		}

		while (workedTime < this.workDuration)
		{
			yield return new WaitForEndOfFrame();
			// Converts the frame's seconds to milliseconds, dropping the fraction.
			workedTime += (int)(Time.deltaTime * 1000);
			float progress = (float)workedTime / (float)workDuration;
			// With 4 states and progress 0.5, the index is (int)(0.5 * 3) = 1; the last state
			// appears only at full progress.
			currentState = (int)(progress * (states.Length-1));
			workGauge.SetProgress(progress);
			SetProgress(progress);

			// Leaves as soon as another state is queued for the worker, keeping the gauge and
			// workedTime for a later Work.
			if (worker.StateQueueCount() > 1)
			{
				yield break;
			}
		}
		currentState = states.Length-1;
		DestroyImmediate(workGauge.gameObject);
		ShowObjects(true);
		End(true);
	}

	public override BaseParam[] CreateStateParams()
	{
		// The balloon is closed once the hero is given work, so it shows only until the first
		// interaction.
		if (balloon)
		{
			balloon.Close(false);
			balloon = null;
		}

		return new BaseParam[] { new WorkOnObjectiveStateParam(this) };
	}
}
