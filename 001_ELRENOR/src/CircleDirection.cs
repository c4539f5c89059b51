/// <summary>
/// Turning direction a circle gesture asks for.
/// </summary>
public enum CircleDirection
{
    ClockWise,
    AntiClockWise
}
