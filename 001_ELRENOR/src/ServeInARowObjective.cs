/*
 * Tracks a serve-in-a-row objective. Each start of shift reloads its settings from the current
 * level, and each service-chain combo event counts one serve when the combo value is a multiple of
 * the chain length. Every counted serve moves the gauge forward. Reaching the maximum ends the
 * objective as a success and fires the first progress event.
 */
using ELRENOR;
using UnityEngine;

public class ServeInARowObjective : BaseObjective
{
	[SerializeField]
	private int servesDefaultCount = 4;
    [SerializeField]
    private int serviceChainLength = 2;

	private int servesMaxCount;
	private int servesCount;

	private ServeInARowObjectiveSettings objectiveSettings;

	public override int MaxCount => servesMaxCount;

	protected override void Initialize()
	{
		// A missing settings object and one of another type both leave this null, so the
		// serialized defaults are used instead.
		objectiveSettings = Singleton<LevelScheduler>.Instance.CurrentLevel.ObjectiveSettings == null ? null : Singleton<LevelScheduler>.Instance.CurrentLevel.ObjectiveSettings as ServeInARowObjectiveSettings;
		servesMaxCount = objectiveSettings == null ? servesDefaultCount : objectiveSettings.ServesCount;
        serviceChainLength = objectiveSettings == null ? serviceChainLength : objectiveSettings.ServiceChainLength;
        servesCount = 0;

        base.Initialize();
    }

	protected override void OnEnable()
	{
		base.OnEnable();
		using (ELRENOR.GameEventSystem.Context(this))
		{
			var eventHolder = ELRENOR.GameEventSystem.Events;
			eventHolder.startOfShift.AddListener(StartOfShift);
			eventHolder.serviceChainCombo.AddListener(OnServiceChainCombo);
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
	}

    private void OnServiceChainCombo(int i)
    {
        // With a chain length of 2, combo values 2, 4 and 6 each count a serve, while 1, 3 and 5
        // are ignored.
        if (i % serviceChainLength != 0)
            return;

        if (servesCount < servesMaxCount)
        {
            servesCount += 1;

            // With 4 serves required, the third counted serve sets the gauge to 0.75.
            var step = (float)servesCount / (float)MaxCount;
            gauge.SetProgress(step);

            if (servesCount == MaxCount)
            {
                End(true);
            }
        }
    }

	public override void End(bool success)
	{
		base.End(success);
		if (success && progressEvents.Length > 0)
		{
			progressEvents[0].OnReachedPercentage.Invoke();
		}
	}
}
