using UnityEngine;

/// <summary>
/// WaitForSeconds given in milliseconds: waits on scaled game time (Time.time), not on level
/// time.
/// </summary>
public class WaitForMilliseconds : CustomYieldInstruction
{
    private readonly float endTime;

    public WaitForMilliseconds(int milliseconds)
    {
        // 500 ends half a second of game time after the wait is made.
        endTime = Time.time + milliseconds / 1000f;
    }

    public override bool keepWaiting
    {
        get { return Time.time < endTime; }
    }
}
