/*
 * Counts liftTravelObjective events and completes once their number equals howManyTimes, which
 * also serves as MaxCount. Each event raises the gauge by one step, and the customer count passed
 * with the event is not used.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class LiftObjective : BaseObjective
{
    [SerializeField]
    private int howManyTimes = 0;

    private int overallCount;
    private int _maxCount;

    public override int MaxCount
    {
        get
        {
            return howManyTimes;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        using (ELRENOR.GameEventSystem.Context(this))
        {
            ELRENOR.EventHolder events = ELRENOR.GameEventSystem.Events;

            events.startOfShift.AddListener(StartOfShift);
            events.liftTravelObjective.AddListener( OnTwoPeopleInLift );
        }

    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
    }

    void StartOfShift( LevelComposition levelCompo )
    {
        Initialize();
    }

    public override void End(bool success)
    {
        base.End(success);

        if (success && progressEvents.Length > 0)
        {
            progressEvents[0].OnReachedPercentage.Invoke();
        }
    }

    public void OnTwoPeopleInLift( int customersCount )
    {
        overallCount += 1;
        // Example: with howManyTimes 3 the gauge moves to 0.33, 0.67 and 1, and the third event
        // ends the objective.
        float progress = ((float)overallCount) / ((float)howManyTimes);

        gauge.SetProgress( progress );

        // Completion is checked right after the gauge update, so the final step is shown as a full
        // gauge.
        if (overallCount == howManyTimes)
        {
            End( true );
        }
    }
}
