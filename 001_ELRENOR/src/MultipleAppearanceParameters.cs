/*
 * Schedules a number of appearances across a shift in level time, raising show and then hide for
 * each, and provides the pausable wait it yields on. The owner must run Tick as a coroutine and
 * subscribe to show; hide is optional.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class MultipleAppearanceParameters
{
    [Tooltip("Delay before the first appearance (in ms)")]
    [Range(0, 500000)] [SerializeField]
    private int appearanceDelay;

    [Tooltip("Number of times the event will occur in the level")]
    [Range(0, 50)] [SerializeField]
    private int appearanceCount = 3;

    [Tooltip("Duration of the appearance (in ms)")]
    [Range(0, 100000)] [SerializeField]
    private int appearanceDuration = 1000;

    [Tooltip("Apperance will be randomly delayed or advanced by this time (in ms)")]
    [Range(0, 100000)] [SerializeField]
    private int appearanceRandomTimeShift = 5000;

    private int appearanceIndex;
    private int nextAppearanceTime;

    public event Action show;
    public event Action hide;

    public int Count
    {
        get => appearanceCount;
        set => appearanceCount = value;
    }

    public int Duration => appearanceDuration;

    public IEnumerator Tick(int shiftDuration)
    {
        if (appearanceCount <= 0) yield break;

        appearanceIndex = 0;

        var delay = Mathf.Max(0, appearanceDelay);
        if (delay > 0)
            yield return waitForTime.Set(delay);

        // With no hide subscriber the duration is set to 0 for good, so only show fires, in this
        // tick and in later ones.
        if (hide == null)
            appearanceDuration = 0;

        // Shift 60000, no delay and 3 appearances give an interval of 15000. Shows land near
        // 15000, 30000 and 45000, each moved by up to ±2500 with a 5000 shift, and hides come 1000
        // later.
        var intervalLength = (shiftDuration - delay) / (appearanceCount + 1);
        while (appearanceIndex < appearanceCount)
        {
            appearanceIndex++;
            nextAppearanceTime = delay + appearanceIndex * intervalLength +
                                 (int) ((UnityEngine.Random.value - 0.5f) * appearanceRandomTimeShift);

            yield return waitForTime.Set(nextAppearanceTime);

            show.Invoke();

            if (appearanceDuration <= 0) continue;

            yield return waitForTime.Set(nextAppearanceTime + appearanceDuration);

            hide.Invoke();
        }
    }

    private readonly PausableWaitForLevelTime waitForTime = new PausableWaitForLevelTime();

    /// <summary>
    /// While pause is true, keepWaiting stays true, so the current wait doesn't finish.
    /// </summary>
    public void SetPause(bool pause)
    {
        waitForTime.pause = pause;
    }
}

public class PausableWaitForLevelTime : WaitForLevelTime
{
    public bool pause;

    public PausableWaitForLevelTime()
        : base(0)
    {
        pause = false;
    }

    public override bool keepWaiting => pause || base.keepWaiting;
}
