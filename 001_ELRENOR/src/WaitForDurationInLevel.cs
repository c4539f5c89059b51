using UnityEngine;

/// <summary>
/// Waits for a duration (in ms) of level time, which stops while the level is paused. The
/// duration counts from the construction or the last Set; CancelWait ends the wait at once.
/// </summary>
public class WaitForDurationInLevel : CustomYieldInstruction
{
    private int endLevelTime;
    private bool cancelled;

    public WaitForDurationInLevel(int duration)
    {
        Set(duration);
    }

    /// <summary>
    /// Starts the wait again: it ends duration ms of level time from now.
    /// </summary>
    public WaitForDurationInLevel Set(int duration)
    {
        endLevelTime = LevelScheduler.levelTime + duration;
        cancelled = false;
        return this;
    }

    /// <summary>
    /// Ends the wait: a coroutine yielding on it resumes on its next check.
    /// </summary>
    public void CancelWait()
    {
        cancelled = true;
    }

    public override bool keepWaiting
    {
        get { return !cancelled && LevelScheduler.levelTime < endLevelTime; }
    }
}
