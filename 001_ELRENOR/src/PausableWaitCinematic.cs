/// <summary>
/// A wait on the level clock made before its target is known; Set gives the level time, in
/// milliseconds, to wait for. The level clock stops while the level is paused, so the wait pauses
/// with it.
/// </summary>
public class PausableWaitCinematic : WaitForLevelTime
{
    public PausableWaitCinematic()
        : base(0)
    {
    }
}
