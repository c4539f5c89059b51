/// <summary>
/// Look of a service balloon's patience filler; ServiceBalloon keeps only the fill image of the
/// matching type active.
/// </summary>
public enum ServiceBalloonType
{
    Common
}
