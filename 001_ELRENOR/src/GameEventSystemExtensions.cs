using ELRENOR;

/// <summary>
/// GameEventSystem's owner calls in the form this.Context() and this.UnregisterFromAllEvents(),
/// for any owner, MonoBehaviour or playable.
/// </summary>
public static class GameEventSystemExtensions
{
    public static GameEventSystem.RegisteringContext Context(this object owner)
    {
        return GameEventSystem.Context(owner);
    }

    public static void UnregisterFromAllEvents(this object owner)
    {
        GameEventSystem.UnregisterFromAllEvents(owner);
    }
}
