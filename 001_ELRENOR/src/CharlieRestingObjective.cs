/*
 * Tracks a rest gauge that fills while charlieAfkState is true and drains otherwise. The objective
 * fails at once if the state turns false before the gauge is full. StartOfShift zeroes the gauge
 * and derives a per-second fill rate from the configured duration. Update then scales that rate by
 * fillUpSpeed or fillDownSpeed each frame and clamps the result to 0..1. After End has run, the
 * ended flag makes further state events do nothing.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class CharlieRestingObjective : BaseObjective
{
    [SerializeField]
    private int objectiveCountdownDuration;

    [SerializeField]
    private float fillUpSpeed = 1.2f;
    [SerializeField]
    private float fillDownSpeed = 0.8f;

    private bool isCharlieAfk;
    private int _maxCount;
    private float fillAmount;
    private int endTime;
    private float fillSpeed = 1.0f;
    private bool ended = false;

    protected override void OnEnable()
    {
        base.OnEnable();

        using (ELRENOR.GameEventSystem.Context(this))
        {
            ELRENOR.EventHolder events = ELRENOR.GameEventSystem.Events;

            events.charlieAfkState.AddListener(ToggleObjective);
            events.startOfShift.AddListener(StartOfShift);
        }
        isCharlieAfk = true;
        gauge.SetProgress(1);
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

    void StartOfShift( LevelComposition levelCompo )
    {
        fillAmount = 0.0f;
        endTime = LevelScheduler.levelTime + objectiveCountdownDuration;
        // The duration is in milliseconds: 5000 gives 1/5 = 0.2 per second, so with fillUpSpeed
        // 1.2 the gauge fills from empty in about 4.2 seconds.
        fillSpeed = 1.0f / (objectiveCountdownDuration / 1000.0f);
        Initialize();
    }

    void Update()
    {
        if (!ShouldUpdate())
            return;

        if (isCharlieAfk)
        {
            fillAmount += fillSpeed * fillUpSpeed * Time.deltaTime;
            if (fillAmount > 1)
            {
                fillAmount = 1;
            }
            gauge.SetProgress(fillAmount);
        }
        else
        {
            // While the state is false the gauge drains at fillDownSpeed and stops at 0 rather
            // than going negative.
            fillAmount -= fillSpeed * fillDownSpeed * Time.deltaTime;
            if (fillAmount < 0)
            {
                fillAmount = 0;
            }
            gauge.SetProgress(fillAmount);
        }
    }

    void ToggleObjective( bool charlieAfk )
    {
        if( ended )
            return;
        
        isCharlieAfk = charlieAfk;

        // Leaving the state early fails the objective; if the gauge is already full at that moment
        // the objective keeps running, and Update starts draining it.
        if (charlieAfk == false && fillAmount < 1.0f)
        {
            End( false );
        }
    }

    protected override bool ShouldUpdate()
    {
        return !IsFinished && base.ShouldUpdate();
    }

    public override void End(bool success)
    {
        // Success is only passed on to the base when some fill remains, so End(true) with an empty
        // gauge is recorded as a failure.
        base.End (success && fillAmount > 0.0f);
        this.ended = true;
        if (success && progressEvents.Length > 0)
        {
            progressEvents [0].OnReachedPercentage.Invoke ();
        }
    }
}
