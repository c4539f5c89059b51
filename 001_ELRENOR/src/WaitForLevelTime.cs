using UnityEngine;

/// <summary>
/// Waits until the level clock (LevelScheduler.levelTime, in ms, which stops while the level is
/// paused) reaches a given time. A time already passed does not wait. One instance can be reused
/// by calling Set again.
/// </summary>
public class WaitForLevelTime : CustomYieldInstruction
{
    private int targetLevelTime;

    public WaitForLevelTime(int levelTime)
    {
        targetLevelTime = levelTime;
    }

    /// <summary>
    /// Sets a new target level time and returns this wait, ready to be yielded.
    /// </summary>
    public WaitForLevelTime Set(int levelTime)
    {
        targetLevelTime = levelTime;
        return this;
    }

    public override bool keepWaiting
    {
        get { return LevelScheduler.levelTime < targetLevelTime; }
    }
}
