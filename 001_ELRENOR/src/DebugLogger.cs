using UnityEngine;

/// <summary>
/// Log of the SDK and ad managers.
/// </summary>
public static class DebugLogger
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }
}
