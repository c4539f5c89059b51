using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

/// <summary>
/// A place of the game: its scenes, and the levels played there. A location without levels, like
/// the main screen, is only loaded. GameStart runs StartLevel and StartLocation once the loading
/// screen has opened.
/// </summary>
public class Location : ScriptableObject
{
    private static Location currentLocation;

    public string displayName;

    [Tooltip("Id of the shop upgrades that belong to this location.")]
    public string shopUpgradeId;

    public Music locationMusic;

    public CustomerConstraint locationConstraint;

    [Tooltip("Scenes of the location, loaded under every one of its levels.")]
    [SerializeField]
    private Composition scenes = new Composition();

    public List<LevelComposition> levels = new List<LevelComposition>();

    public bool HasLevels
    {
        get { return levels != null && levels.Count > 0; }
    }

    public bool isGameplayLocation
    {
        get { return HasLevels; }
    }

    /// <summary>
    /// The location loaded last, or null before any.
    /// </summary>
    public static Location GetCurrentLocation()
    {
        return currentLocation;
    }

    /// <summary>
    /// Loads the level's scenes in place of the open ones, then hands the level to the
    /// LevelScheduler of those scenes (one is made when they hold none).
    /// </summary>
    public IEnumerator StartLevel(int levelIndex)
    {
        LevelComposition level = levels[levelIndex];

        currentLocation = this;
        GameEventSystem.Events.startingLocationLoad.Invoke(this);

        Composition levelScenes = level.GetScenesComposition(scenes, CineDirectorController.GetCinematicToPlayAtStart());
        yield return levelScenes.Load(level.Name);

        LevelScheduler scheduler = FindObjectOfType<LevelScheduler>();
        if (!scheduler)
        {
            scheduler = new GameObject("LevelScheduler").AddComponent<LevelScheduler>();
        }
        scheduler.Play(level);
    }

    /// <summary>
    /// Loads the location's scenes in place of the open ones, then closes the loading screen.
    /// </summary>
    public IEnumerator StartLocation()
    {
        currentLocation = this;
        GameEventSystem.Events.startingLocationLoad.Invoke(this);

        yield return scenes.Load(name);

        GameEventSystem.Events.requestCloseLoadingScreen.Invoke();
    }
}
