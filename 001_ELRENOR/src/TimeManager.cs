/*
 * Holds the global pause switch plus debug cheats for game speed. Setting IsPaused to a new value
 * zeroes or restores Time.timeScale and broadcasts pauseChanged; setting it to the value it
 * already has does nothing. The cheat functions change Time.timeScale directly, without touching
 * the paused flag, and report the new scale through CheatMessages.
 */
using UnityEngine;
using ELRENOR;

public static class TimeManager
{
    private static bool paused = false;

    public static bool IsPaused
    {
        get { return paused; }
        set
        {
            if (paused == value) return;

            paused = value;
            // Unpausing restores a scale of 1, not any speed previously set by the cheats.
            Time.timeScale = paused ? 0 : 1;
            GameEventSystem.Events.pauseChanged.Invoke(paused);
        }
    }

    #region cheats

    [CheatFunction(CheatCategory.Time)]
    private static void SpeedUpTime()
    {
        // Steps by one whole unit at or above normal speed and by 0.1 below it, so 2 becomes 3 and
        // 0.5 becomes 0.6.
        if (Time.timeScale >= 1.0f)
        {
            Time.timeScale += 1;
        }
        else
        {
            Time.timeScale += 0.1f;
        }
        CheatMessages.Append(ShowTimeScale());
    }

    private static string ShowTimeScale()
    {
        return ("SetTimeScale(x" + Time.timeScale.ToString("0.0") + ")").InColor(Color.red);
    }

    [CheatFunction(CheatCategory.Time, true, CustomMenuDisplay = "ShowTimeScale")]
    private static void SetTimeScale(float scale)
    {
        // Clamps to a floor of 0.1, so this cheat can never pause; PauseTime is the one that sets
        // zero.
        if (scale < 0.1f)
        {
            scale = 0.1f;
        }
        Time.timeScale = scale;
        ShowTimeScale();
    }

    [CheatFunction(CheatCategory.Time)]
    private static void SlowDownTime()
    {
        // Mirrors SpeedUpTime: 3 becomes 2, and 1 becomes 0.9 because exactly 1.0 falls into the
        // 0.1 step.
        if (Time.timeScale > 1.0f)
        {
            Time.timeScale -= 1;
        }
        else if (Time.timeScale > 0.1f)
        {
            Time.timeScale -= 0.1f;
        }
        CheatMessages.Append(ShowTimeScale());
    }

    [CheatFunction(CheatCategory.Time)]
    private static void PauseTime()
    {
        Time.timeScale = 0.0f;
        CheatMessages.Append(ShowTimeScale());
    }

    [CheatFunction(CheatCategory.Time)]
    private static void ResetTime()
    {
        Time.timeScale = 1.0f;
        CheatMessages.Append(ShowTimeScale());
    }
    #endregion
}
