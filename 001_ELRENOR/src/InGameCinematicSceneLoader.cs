using ELRENOR;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds the level's scene still while something plays over it (an overlay dialog, a hint
/// balloon, a cinematic scene loaded over the level), and closes such cinematic scenes. The level
/// clock, the hero and the customers stop while Pause is set.
/// </summary>
public class InGameCinematicSceneLoader : AutoSingleton<InGameCinematicSceneLoader>
{
    /// <summary>
    /// Seconds the camera takes to fade in or out around a cinematic scene.
    /// </summary>
    public const float FadeInTime = 0.5f;

    public bool Pause { get; private set; }

    private void OnEnable()
    {
        GameEventSystem.Events.onClearLevel.AddListener(OnClearLevel, this);
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    /// <summary>
    /// A level left while paused does not leave the next one paused.
    /// </summary>
    private void OnClearLevel()
    {
        Pause = false;
    }

    /// <summary>
    /// Pauses or resumes the level where it stands, without moving it out of the way.
    /// </summary>
    public void PauseSceneWithoutShift(bool pause)
    {
        Pause = pause;
    }

    /// <summary>
    /// A cinematic scene is open over the level when a CinematicsHolder marked IsAdditive is
    /// loaded.
    /// </summary>
    public bool IsAdditiveSceneOpened()
    {
        foreach (CinematicsHolder holder in FindObjectsOfType<CinematicsHolder>())
        {
            if (holder.IsAdditive)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Unloads the cinematic scenes open over the level and resumes the level.
    /// </summary>
    public void CloseCinematic()
    {
        foreach (CinematicsHolder holder in FindObjectsOfType<CinematicsHolder>())
        {
            if (holder.IsAdditive)
            {
                SceneManager.UnloadSceneAsync(holder.gameObject.scene);
            }
        }
        PauseSceneWithoutShift(false);
    }
}
