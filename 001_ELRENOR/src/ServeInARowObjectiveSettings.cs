/// <summary>
/// Serve settings plus how many chained services make one counted serve.
/// </summary>
public class ServeInARowObjectiveSettings : ServeObjectiveSettings
{
    public int ServiceChainLength = 2;
}
