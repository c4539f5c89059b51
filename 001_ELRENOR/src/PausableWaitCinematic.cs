using UnityEngine;

/// <summary>
/// Waits until the level clock reaches a time, in milliseconds. The level clock stops while the
/// level is paused, and the wait also holds while a cinematic is playing.
/// </summary>
public class PausableWaitCinematic : CustomYieldInstruction
{
    private int endTime;

    public PausableWaitCinematic Set(int levelTime)
    {
        endTime = levelTime;
        return this;
    }

    public override bool keepWaiting
    {
        get { return LevelScheduler.levelTime < endTime || CineDirectorController.CinePlaying; }
    }
}
