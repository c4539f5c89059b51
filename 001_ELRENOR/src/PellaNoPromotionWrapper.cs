/*
 * Static entry points for promotion hooks. Each hook has a callback form that forwards to the
 * handler chosen once when the class initializes. It also has a coroutine form that polls each
 * frame until that callback has fired. If a handler never calls back, the coroutine never ends.
 */
using System.Collections;
using ELRENOR;
using obrario;

public static class PellaNoPromotionWrapper
{
    /// <summary>
    /// The SDK's handler, or the debug one that continues at once while the config disables the
    /// SDKs, as IAPManager picks its purchase SDK; chosen at the first hook.
    /// </summary>
    private static IPellaNoEventHandler handler = PersistentSingleton<Config>.Instance.isDisableSDKs ? (IPellaNoEventHandler) new PellaNoEventsDebug() : new PellaNoEventsMobile();

    public static IEnumerator OnGameEndPostCredits()
    {
        // A fresh flag per call, so overlapping waits don't share state.
        CoCallback callback = new CoCallback();

        OnGameEndPostCredits(callback.SetDone);

        // Returns only after the handler has called SetDone, which both handlers do at once when
        // no promotion is shown.
        yield return WaitForCallback(callback);
    }

    public static void OnGameEndPostCredits(System.Action callback)
    {
        handler.OnGameEndPostCredits(callback);
    }

    public static IEnumerator OnGameEndPreCredits()
    {
        CoCallback callback = new CoCallback();

        OnGameEndPreCredits(callback.SetDone);

        yield return WaitForCallback(callback);
    }

    public static void OnGameEndPreCredits(System.Action callback)
    {
        handler.OnGameEndPreCredits(callback);
    }

    public static IEnumerator OnLevelFinished(LevelFinishedEventData data)
    {
        CoCallback callback = new CoCallback();

        OnLevelFinished(data, callback.SetDone);

        yield return WaitForCallback(callback);
    }

    public static void OnLevelFinished(LevelFinishedEventData data, System.Action callback)
    {
        handler.OnLevelFinished(data, callback);
    }

    public static IEnumerator OnMainMenu()
    {
        CoCallback callback = new CoCallback();

        OnMainMenu(callback.SetDone);

        yield return WaitForCallback(callback);
    }

    public static void OnMainMenu(System.Action callback)
    {
        handler.OnMainMenu(callback);
    }

    private static IEnumerator WaitForCallback(CoCallback callback)
    {
        // Checked once per frame; yielding null resumes on the next frame.
        while (!callback.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Holds the done flag that SetDone, passed as the callback, sets.
    /// </summary>
    private class CoCallback
    {
        public bool isDone = false;

        public void SetDone()
        {
            isDone = true;
        }
    }
}
