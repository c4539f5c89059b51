// Stand-in for the AppsFlyer analytics plug-in (AppsFlyer): sends nothing anywhere; it keeps the events it is
// sent, in order, where a test can read them.
using System.Collections.Generic;

public static class AppsFlyer
{
    static readonly List<KeyValuePair<string, Dictionary<string, string>>> s_Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

    /// <summary>The events tracked so far: name and a copy of the values sent with it.</summary>
    public static IReadOnlyList<KeyValuePair<string, Dictionary<string, string>>> trackedEvents => s_Events;

    public static string devKey { get; private set; }
    public static bool isDebug { get; private set; }

    public static void setAppsFlyerKey(string key)
    {
        devKey = key;
    }

    public static void setIsDebug(bool shouldEnable)
    {
        isDebug = shouldEnable;
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        s_Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName,
            eventValues == null ? new Dictionary<string, string>() : new Dictionary<string, string>(eventValues)));
    }
}
