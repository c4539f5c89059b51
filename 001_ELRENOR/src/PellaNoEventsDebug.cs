/*
 * Handles each promotion hook by logging its name and calling the callback at once. A throwing
 * callback is logged instead of propagated, so the caller carries on.
 */
using System;
using UnityEngine;

public class PellaNoEventsDebug : IPellaNoEventHandler
{
    public void OnGameEndPostCredits(Action callback)
    {
        DebugLogger.Log("OnGameEndPostCredits");

        TryCallback(callback);
    }

    public void OnGameEndPreCredits(Action callback)
    {
        DebugLogger.Log("OnGameEndPreCredits");

        TryCallback(callback);
    }

    public void OnLevelFinished(LevelFinishedEventData data, Action callback)
    {
        DebugLogger.Log("OnLevelFinished");

        TryCallback(callback);
    }

    public void OnMainMenu(Action callback)
    {
        DebugLogger.Log("OnMainMenu");

        TryCallback(callback);
    }

    /// <summary>
    /// Every hook ends here, so each callback runs once per hook.
    /// </summary>
    private void TryCallback(Action callback)
    {
        try
        {
            callback();
        }
        catch(Exception e)
        {
            Debug.LogException(e);
        }
    }
}
