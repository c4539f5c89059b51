/*
 * Adds to a count clamped to 0..maxCount and ends with success when maxCount is reached. End runs
 * before owner receives count/maxCount as progress.
 */
using UnityEngine;

public abstract class CountingDataObjectiveTracker : DataObjectiveTracker
{
    [SerializeField] protected int maxCount;
    int count;

    protected override void InitInternal()
    {
        count = 0;
    }

    public override int MaxCount => maxCount;

    protected virtual void Count(int add = 1)
    {
        count += add;
        if (count >= maxCount)
        {
            count = maxCount;
            End(true);
        } if (count < 0) {
            count = 0;
        }

        owner.SetProgress((float)count / (float)maxCount);
    }
}
