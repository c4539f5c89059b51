using System;
using ELRENOR;
using UnityEngine;

/// <summary>
/// Every location of the game with its levels. The first location is the one the game opens on
/// (the main screen with the world map).
/// </summary>
public class LevelsManifest : ScriptableObjectSingleton<LevelsManifest>
{
    [SerializeField]
    private Location[] locations = new Location[0];

    /// <summary>
    /// The locations that pass the filter, or all of them with none.
    /// </summary>
    public Location[] GetLocations(Predicate<Location> filter = null)
    {
        return filter == null ? locations : Array.FindAll(locations, filter);
    }

    /// <summary>
    /// The level whose asset has this name, or null.
    /// </summary>
    public LevelBalancing GetLevelByName(string levelName)
    {
        foreach (Location location in locations)
        {
            foreach (LevelComposition level in location.levels)
            {
                if (level.balancing && level.balancing.name == levelName)
                {
                    return level.balancing;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The index of the balancing in its location's levels, with the location; -1 and null when no
    /// location holds it.
    /// </summary>
    public int GetLocationAndBalancingIndex(LevelBalancing balancing, out Location location)
    {
        foreach (Location aLocation in locations)
        {
            int index = aLocation.levels.FindIndex(level => level.balancing == balancing);
            if (index >= 0)
            {
                location = aLocation;
                return index;
            }
        }
        location = null;
        return -1;
    }

    /// <summary>
    /// Opens the loading screen and loads the first location.
    /// </summary>
    public void LoadFirstLocation()
    {
        AutoSingleton<GameStart>.Instance.StartLocation(locations[0]);
    }

    public static void LoadWorldMap()
    {
        Instance.LoadFirstLocation();
    }

    /// <summary>
    /// Plays the level. By default the loading screen is opened first and the level loads once it
    /// has opened; a caller that has already asked for the loading screen passes false, and the
    /// level loads at once behind it.
    /// </summary>
    public static void StartLevel(LevelBalancing balancing, bool openLoadingScreen = true)
    {
        Location location;
        int levelIndex = Instance.GetLocationAndBalancingIndex(balancing, out location);
        GameStart gameStart = AutoSingleton<GameStart>.Instance;

        if (openLoadingScreen)
        {
            gameStart.StartLevel(location, levelIndex);
        }
        else
        {
            gameStart.StartCoroutine(location.StartLevel(levelIndex));
        }
    }
}
