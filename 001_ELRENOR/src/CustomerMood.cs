/*
 * Tracks a customer's mood as a count of full hearts plus one partly filled current heart, driven
 * by a small state machine. InitWithHeartsAndCustomer leaves it Frozen, and
 * SetStateToBeforeMoodDropping starts a cycle. In that cycle UpdateMood, when polled, first waits
 * out a grace period and then drains the current heart over a set duration. Each time the heart
 * empties a full heart is lost, until none remain and the state becomes Dead. IncreaseMood adds
 * hearts and switches to Golden once all are full; Dead and Golden stay until Reset, and mood
 * events go out through GameEventSystem for the display classes.
 */
using UnityEngine;
using ELRENOR;

public class CustomerMood : ELRENORMono
{
    /// <summary>
    /// When set, UpdateMood, the mood-changing methods and SetState return at once;
    /// InitWithHeartsAndCustomer still stores the hearts but its SetState call does nothing.
    /// </summary>
    [SerializeField]
    private bool ignoreMood = false;
    protected int maxHearts = 0;
    private int _fullHearts = 0;
    /// <summary>
    /// Fill of the heart after the full ones, from 0 to 1; IncreaseMood sets it to 0 once every
    /// heart is full.
    /// </summary>
    protected float currentHeart = 0;
    /// <summary>
    /// Durations and start times are in LevelScheduler.levelTime units; Frozen, Golden and Dead set
    /// both durations to -1.
    /// </summary>
    protected int beforeMoodDroppingDuration;
    protected int moodDroppingDuration;
    protected int beforeMoodDroppingStartTime;
    protected int moodDroppingStartTime;
    protected Customer customer = null;
    /// <summary>
    /// Time since the drain started, refreshed only while MoodDropping and zeroed by
    /// SetStateToBeforeMoodDropping; CustomerMoodUI reads it to draw the draining heart.
    /// </summary>
    protected int elapsedTime;

    public enum State
    {
        None,
        Frozen,
        BeforeMoodDropping,
        MoodDropping,
        Golden,
        Dead,
    }

    public State currentState { get; protected set; }

    /// <summary>
    /// Every write is clamped to 0..maxHearts, so maxHearts must already hold its final value when
    /// this is assigned.
    /// </summary>
    protected int fullHearts
    {
        get { return _fullHearts; }
        set
        {
            _fullHearts = value;
            if (_fullHearts < 0)
            {
                _fullHearts = 0;
            }
            else if (_fullHearts > maxHearts)
            {
                _fullHearts = maxHearts;
            }
        }
    }

    public enum MoodSource
    {
        None,
        Station,
        Hero,
        MiniGame,
        Cheat,
    }

    /// <summary>
    /// Example: initialHearts 3 and maxHearts 5 give fullHearts 2 and a full current heart, which
    /// is mood 3.0. initialHearts 0 clamps fullHearts to 0 and still shows one full heart.
    /// maxHearts is stored before fullHearts because the setter clamps against it.
    /// </summary>
    public void InitWithHeartsAndCustomer(int initialHearts, int maxHearts, Customer aCustomer)
    {
        if (maxHearts < 1)
        {
            // The customer should not start golden
            maxHearts = 1;
        }

        this.maxHearts = maxHearts;
        this.customer = aCustomer;
        fullHearts = initialHearts - 1;  // because one heart is always current, until it's full.
        currentHeart = 1f;
        SetState(State.Frozen);
    }

    public void Reset()
    {
        maxHearts = 0;
        customer = null;
        fullHearts = 0;
        currentHeart = 0;
        // The state is cleared directly first, because SetState refuses to leave Dead or Golden.
        currentState = State.None;
        SetState(State.None);
    }

    public MoodSource MoodChangeSource { get; private set; }

    public void UpdateMood(float deltaTime)
    {
        if (ignoreMood)
        {
            return;
        }
        switch (currentState)
        {
            case State.None:
            case State.Frozen:
            case State.Golden:
            case State.Dead:
                break;
            case State.BeforeMoodDropping:
                // Grace period: nothing drains until beforeMoodDroppingDuration has passed since
                // this state was entered.
                if (LevelScheduler.levelTime - beforeMoodDroppingStartTime >= this.beforeMoodDroppingDuration)
                {
                    SetState(State.MoodDropping);
                }
                break;
            case State.MoodDropping:
                elapsedTime = LevelScheduler.levelTime - moodDroppingStartTime;
                // Example: duration 4000 and elapsed 1000 set the current heart to 0.75; the zero
                // check avoids dividing by zero, and values past the end clamp to 0.
                if (moodDroppingDuration > 0)
                {
                    SetCurrentHeartValue(1f - (float)elapsedTime / (float)moodDroppingDuration);
                }
                if (elapsedTime >= moodDroppingDuration)
                {
                    // DecreaseMood runs before the state change because it only acts while the
                    // state is still MoodDropping; it drops a full heart and refills the current
                    // one, and then the grace period restarts.
                    if (fullHearts > 0)
                    {
                        DecreaseMood(MoodSource.None);
                        SetState(State.BeforeMoodDropping);
                    }
                    else
                    {
                        // The heart is emptied before switching to Dead, since
                        // SetCurrentHeartValue ignores calls outside MoodDropping; moodDecreased
                        // is then raised directly, so listeners see the Dead state.
                        SetCurrentHeartValue(0f);
                        SetState(State.Dead);
                        GameEventSystem.Events.moodDecreased.Invoke(customer);
                    }
                }
                break;
        }
    }

    public State GetState()
    {
        return currentState;
    }

    public int GetMaxHearts()
    {
        return maxHearts;
    }


    public float GetCurrentMood()
    {
        // Example: 2 full hearts and a current heart at 0.5 give 2.5; once every heart is full the
        // current heart is ignored and the result is maxHearts.
        return fullHearts == maxHearts ? maxHearts : fullHearts + currentHeart;
    }

    public int GetNumberOfFullHearts()
    {
        return fullHearts;
    }

    public int GetnumberOfFilledHearts()
    {
        // Counts the current heart as filled whenever it has any fill, so 2 full hearts with 0.1
        // left give 3.
        return fullHearts == maxHearts ? maxHearts : (fullHearts + (currentHeart > 0 ? 1 : 0));
    }

    public float GetCurrentHeart()
    {
        return currentHeart;
    }

    public float GetElapsedTime()
    {
        return elapsedTime;
    }

    public float GetMoodDroppingDuration()
    {
        return moodDroppingDuration;
    }

    public int GetTotalHearts()
    {
        // Golden reports one heart beyond the maximum, e.g. 6 for a 5-heart customer.
        if (currentState == State.Golden)
        {
            return (maxHearts + 1);
        }
        else
        {
            if (fullHearts == maxHearts)
            {
                return maxHearts;
            }
            return (currentHeart > 0) ? (fullHearts + 1) : fullHearts;
        }
    }

    public Customer GetCustomer()
    {
        return customer;
    }

    /// <summary>
    /// Ignored for counts below 1 and once Dead or Golden. moodIncreased is raised before
    /// fullHearts changes, while MoodChangeSource names the source, so handlers run during the
    /// event see the count from before the increase.
    /// </summary>
    public void IncreaseMood(MoodSource source, int hearts = 1)
    {
        if (ignoreMood)
        {
            return;
        }
        if (hearts < 1)
        {
            return;
        }

        if (currentState == State.Dead)
        {
            return;
        }
        if (currentState == State.Golden)
        {
            return;
        }

        MoodChangeSource = source;
        if (fullHearts < maxHearts)
        {
            GameEventSystem.Events.moodIncreased.Invoke(customer);
        }
        MoodChangeSource = MoodSource.None;
        // The setter clamps the sum, so 4 of 5 plus 2 stops at 5 and the customer goes Golden.
        fullHearts += hearts;
        if (fullHearts < maxHearts)
        {
            currentHeart = 1f;
        }
        else
        {
            currentHeart = 0f;
            SetState(State.Golden);
        }
    }

    /// <summary>
    /// Only acts while MoodDropping; the setter clamps at 0, the current heart is refilled and,
    /// unlike in IncreaseMood, the event fires after the change.
    /// </summary>
    public void DecreaseMood(MoodSource source, int hearts = 1)
    {
        if (ignoreMood)
        {
            return;
        }
        if (hearts < 1)
        {
            return;
        }

        if (currentState != State.MoodDropping)
        {
            return;
        }

        fullHearts -= hearts;
        currentHeart = 1f;
        MoodChangeSource = source;
        GameEventSystem.Events.moodDecreased.Invoke(customer);
        MoodChangeSource = MoodSource.None;
    }

    /// <summary>
    /// Clamps to 0..1 and, like DecreaseMood, only applies while MoodDropping.
    /// </summary>
    public void SetCurrentHeartValue(float heartValue)
    {
        if (ignoreMood)
        {
            return;
        }
        if (currentState != State.MoodDropping)
        {
            return;
        }

        if (heartValue < 0f)
        {
            heartValue = 0f;
        }
        else if (heartValue > 1f)
        {
            heartValue = 1f;
        }
        currentHeart = heartValue;
    }

    /// <summary>
    /// Refills without resetting the drain timer, so the next UpdateMood while MoodDropping
    /// recomputes the fill from the elapsed time.
    /// </summary>
    public void RefillCurrentHeart()
    {
        if (ignoreMood)
        {
            return;
        }
        if (currentState == State.Dead || currentState == State.Golden)
        {
            return;
        }

        currentHeart = 1f;
    }

    /// <summary>
    /// Stores both durations before SetState stamps beforeMoodDroppingStartTime.
    /// </summary>
    public void SetStateToBeforeMoodDropping(int beforeMoodDroppingDuration, int moodDroppingDuration)
    {
        if (ignoreMood)
        {
            return;
        }
        this.beforeMoodDroppingDuration = beforeMoodDroppingDuration;
        this.moodDroppingDuration = moodDroppingDuration;
        this.elapsedTime = 0;
        SetState(State.BeforeMoodDropping);
    }

    public void FreezeMood()
    {
        if (ignoreMood)
        {
            return;
        }
        if (currentState == State.Dead || currentState == State.Golden)
        {
            return;
        }

        SetState(State.Frozen);
    }

    public bool IsDead()
    {
        return currentState == State.Dead;
    }

    public bool IsGolden()
    {
        return currentState == State.Golden;
    }

    /// <summary>
    /// Dead and Golden accept no further state. Entering BeforeMoodDropping or MoodDropping records
    /// LevelScheduler.levelTime as its start time.
    /// </summary>
    protected void SetState(State state)
    {
        if (ignoreMood)
        {
            return;
        }
        if (currentState == State.Dead || currentState == State.Golden)
        {
            return;
        }

        currentState = state;

        switch (state)
        {
            case State.Frozen:
                beforeMoodDroppingDuration = -1;
                moodDroppingDuration = -1;
                break;
            case State.BeforeMoodDropping:
                beforeMoodDroppingStartTime = LevelScheduler.levelTime;
                break;
            case State.MoodDropping:
                moodDroppingStartTime = LevelScheduler.levelTime;
                break;
            case State.Golden:
                beforeMoodDroppingDuration = -1;
                moodDroppingDuration = -1;
                // Golden is the only state whose entry raises an event here.
                GameEventSystem.Events.customerBecomesGolden.Invoke(customer);
                break;
            case State.Dead:
                beforeMoodDroppingDuration = -1;
                moodDroppingDuration = -1;
                break;
        }
    }

    public override string ToString()
    {
        if (currentState == State.Golden)
        {
            return "Golden";
        }
        if (currentState == State.Dead)
        {
            return "Dead";
        }
        // Example output: "2.50/5".
        return GetCurrentMood().ToString("0.00") + "/" + GetMaxHearts();
    }
}
