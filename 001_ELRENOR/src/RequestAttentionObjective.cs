/*
 * Drains a character's attention from 1 to 0 over emptyTime of level time, and the player must
 * keep it up. Each shift start builds a hidden work gauge and starts the drain. A click stops the
 * drain, and a worker's Work restarts it from full after the work animation. The objective fails
 * when attention runs out and succeeds at level end if any remains.
 */
using System.Collections;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Events;

public class RequestAttentionObjective : BaseObjective
{
	[Header("RequestAttentionObjective")]
	[SerializeField]
	[AnchorRef(iconName = "gauge")]
	public AnchorReference gaugePoint;
	[NotNull("Missing object reference for property.")]
	[SerializeField]
	private CinematicCharacter receiver;

	private WorkGauge workGauge;
	private Coroutine looseCoroutine;


	private float _attention;
	private WaitForEndOfFrame wait;
	[SerializeField]
	private int emptyTime = 10000;
	[SerializeField]
	private int looseAgainDelay = 1000;

	/// <summary>
	/// Fixed at 0; progress comes from the attention value instead of a count.
	/// </summary>
	public override int MaxCount
	{
		get
		{
			return 0;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		GameEventSystem.Events.startOfShift.AddListener(OnStartOfShift, this);
		GameEventSystem.Events.levelFinished.AddListener(EndOfLevel, this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	private void EndOfLevel()
	{
		if (Attention > 0)
		{
			End(true);
		}
	}

	public override void End(bool success)
	{
		base.End(success);
		workGauge.Hide(false);
	}

	private float Attention
	{
		set
		{
			// Unchanged values are ignored, and negatives are clamped to 0 before they reach the
			// receiver and the gauges.
			if (_attention == value)
			{
				return;
			}
			this._attention = value;
			if (_attention < 0)
			{
				_attention = 0;
			}
			receiver.SetAttention(_attention);
			SetProgress(_attention);
		}
		get
		{
			return _attention;
		}
	}

	public override void SetProgress(float progress)
	{
		this.SetGaugeProgess(progress);
		this.PlaySFXProgress(progress);
		this.InvokeProgressEvents(progress);
		if (workGauge)
		{
			// The work gauge shows the stored attention, which matches progress when this is
			// called through the Attention setter.
			workGauge.SetProgress(_attention);
		}
	}

	protected void OnStartOfShift(LevelComposition levelCompo)
	{
		Initialize();
	}

	protected override void Initialize()
	{
		base.Initialize();
		wait = new WaitForEndOfFrame();
		workGauge = WorkGauge.Create(gaugePoint.WorldPosition, 0);
		// The created gauge's parent is moved under this objective and keeps its world position.
		workGauge.transform.parent.SetParent(this.transform, true);
		workGauge.Hide(true);
		previousProgress = 1;
		Attention = 1;
		StartLoosing();
	}

	private void StartLoosing()
	{
		// Only one drain may run at a time; a leftover one is logged and stopped first.
		if (looseCoroutine != null)
		{
			Debug.LogError("Error coroutine not stopped!");
			StopLoosing();
		}
		looseCoroutine = StartCoroutine(LooseAttention());
	}

	public override void OnPointerEnter()
	{
		if (IsFinished)
		{
			return;
		}
		receiver.OnPointerEnter();
	}

	public override void OnPointerExit()
	{
		if (IsFinished)
		{
			return;
		}
		receiver.OnPointerExit();
	}

	public override void OnClicked()
	{
		if (IsFinished)
		{
			return;
		}

		// Clicks count only while attention is draining, so further clicks before the worker
		// restarts the drain do nothing.
		if (looseCoroutine != null)
		{
			StopLoosing();
			GameEventSystem.Events.objectiveClicked.Invoke(this);
			receiver.HighlightBlink();
		}
	}

	public override BaseParam[] CreateStateParams()
	{
		return new BaseParam[] { new WorkOnObjectiveStateParam(this) }; // state param for Worker
	}

	public override IEnumerator Work(CharacterBehaviour worker)
	{
		if (!IsFinished)
		{
			workGauge.Hide(false);
			worker.Character.work = true;
			receiver.StopHighlightBlink();
			yield return new WaitForDurationInLevel(workAnimation.duration);
			// Restarting the drain first resets attention to full.
			StartLoosing();
		}
		worker.Character.work = false;
	}

	private void StopLoosing()
	{
		if (looseCoroutine != null)
		{
			StopCoroutine(looseCoroutine);
		}
		looseCoroutine = null;
	}

	private IEnumerator LooseAttention()
	{
		previousProgress = 1;
		Attention = 1;

		// wait for a little time before let char loose attention
		yield return new WaitForDurationInLevel(looseAgainDelay);
		workGauge.Show();

		// Example: with emptyTime 10000, after 2500 units of level time attention is 0.75. The
		// loop stops at or below 0.01, then attention is forced to 0 and the objective fails.
		var startTime = LevelScheduler.levelTime;
		while (Attention > 0.01f)
		{
			yield return wait;
			var spentTime = LevelScheduler.levelTime - startTime;
			Attention = (1 - (1f * spentTime / emptyTime));
		}

		Attention = 0;
		looseCoroutine = null;
		End(false);
	}
}
