/*
 * Runs a countdown objective that fails when the charlieAfkState event has reported true for the
 * whole configured duration. Each afk-state event restarts the time window. Update drains the
 * gauge from 1 toward 0 only while the afk flag is set, and reaching the end time calls
 * End(false). Listeners are registered on enable inside a context for this object, and all of them
 * are dropped together on disable.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class CharlieObjective : BaseObjective
{
    [SerializeField]
    private int objectiveCountdownDuration;

    private int startTime;
    private int endTime;
    private bool isCharlieAfk;
    private int _maxCount;

    protected override void OnEnable()
    {
        base.OnEnable();

        using (ELRENOR.GameEventSystem.Context(this))
        {
            ELRENOR.EventHolder events = ELRENOR.GameEventSystem.Events;

            events.charlieAfkState.AddListener(ToggleObjective);
            events.startOfShift.AddListener(StartOfShift);
        }

        // Starts in the afk state, so the countdown can run before the first charlieAfkState event
        // arrives.
        isCharlieAfk = true;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
    }

    public override int MaxCount
    {
        get
        {
            return _maxCount;
        }
    }

    void Awake()
    {
        startTime = LevelScheduler.levelTime;
        // Times are in LevelScheduler.levelTime units: with a duration of 5000 and a start of
        // 2000, the objective fails at 7000.
        endTime = startTime + objectiveCountdownDuration;
    }

    void StartOfShift( LevelComposition levelCompo )
    {
        Initialize();
    }

    void Update()
    {
        if (!ShouldUpdate())
            return;

        if (LevelScheduler.levelTime >= endTime)
        {
            End(false);
            return;
        }

        // InverseLerp clamps to 0..1, so at levelTime 4500 in the example above the gauge shows
        // 0.5, and it reaches 0 at the end time.
        float progress = Mathf.InverseLerp(startTime, endTime, LevelScheduler.levelTime);
        gauge.SetProgress(1 - progress);
    }

    void ToggleObjective(bool charlieAfk)
    {
        isCharlieAfk = charlieAfk;
        // Every state change restarts the full window, so leaving and re-entering the afk state
        // gives a fresh countdown.
        startTime = LevelScheduler.levelTime;
        endTime = startTime + objectiveCountdownDuration;

        if (charlieAfk == false)
        {
            // While the flag is false Update stops, so the gauge is reset to full here rather than
            // left at its drained value.
            gauge.SetProgress(1);
        }
    }

    protected override bool ShouldUpdate()
    {
        return isCharlieAfk && !IsFinished && base.ShouldUpdate();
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
