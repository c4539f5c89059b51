/*
 * Draws IMGUI pickers for game-specific cheat parameter types and adds the chosen object to
 * buildParameters. GetParameterOfType dispatches on the requested type and falls back to the base
 * builder for other types. Each picker lists candidates as buttons and returns false; a click only
 * appends the value. Level balancing uses two columns: a first click stores a location in
 * currentLocation, and a second picks one of its levels and clears the stored location.
 */
using System;
using ELRENOR;
using UnityEngine;

public class TakeOffCallBuilder : CallBuilder
{
    public TakeOffCallBuilder(CheatInfo info) : base(info) {}
    /// <summary>
    /// Location picked in the first column of the level-balancing picker; cleared once a level or a
    /// mini-game is chosen.
    /// </summary>
    Location currentLocation;
    protected override bool GetParameterOfType(Type paramType, Vector2 size, string name)
    {
        // Types are compared exactly, so subclasses of these types go to the base builder.
        if (paramType == typeof(Luggage))
        {
            return GetLuggage(size);
        }

        if (paramType == typeof(LevelBalancing))
        {
            return GetLevelBalancing(size);
        }

        if (paramType == typeof(MiniGame))
        {
            return GetMiniGame(size);
        }

        if (paramType == typeof(SimpleGame))
        {
            return GetSimpleGame(size);
        }

        if (paramType == typeof(TakeOffPlayerData.CheatLevelResultAndBalancing))
        {
            return GetLevelResult(size);
        }

        if (paramType == typeof(Location))
        {
            return GetLocation(size);
        }

        return base.GetParameterOfType(paramType, size, name);
    }

    bool GetLuggage(Vector2 size)
    {
        GUILayout.BeginVertical();
        // Lists every luggage in the game parameters asset, labelled by name.
        foreach (Luggage luggage in ScriptableObjectSingleton<GameParameters>.Instance.luggages)
        {
            if (BaseCheatManager.Button(new GUIContent(luggage.name), size))
            {
                buildParameters.Add(luggage);
            }
        }
        GUILayout.EndVertical();

        return false;
    }

    bool GetLevelResult(Vector2 size)
    {
        GUILayout.BeginVertical();
        Location[] locations = ScriptableObjectSingleton<LevelsManifest>.Instance.GetLocations();
        foreach (Location location in locations)
        {
            foreach (LevelComposition level in location.levels)
            {
                // Only levels with a stored result get a button, labelled with the score-system
                // key for its location and balancing.
                if (ScoreSystem.HasLevelResult(level.balancing) && BaseCheatManager.Button(new GUIContent(ScoreSystem.KeyForLocationAndBalancing(level.balancing.location, level.balancing)), size))
                {
                    // Bundles the balancing with its stored result as a single parameter.
                    var r = new TakeOffPlayerData.CheatLevelResultAndBalancing();
                    r.balancing = level.balancing;
                    r.result = ScoreSystem.GetLevelResult(level.balancing);
                    buildParameters.Add(r);
                }
            }
        }
        GUILayout.EndVertical();

        return false;
    }

    bool GetSimpleGame(Vector2 size)
    {
        GUILayout.BeginVertical();
        // Searches all loaded SimpleGame objects, including assets and objects outside any open
        // scene.
        foreach (SimpleGame game in Resources.FindObjectsOfTypeAll<SimpleGame>())
        {
            if (BaseCheatManager.Button(new GUIContent(game.name), size))
            {
                buildParameters.Add(game);
            }
        }
        GUILayout.EndVertical();

        return false;
    }

    bool GetMiniGame(Vector2 size)
    {
        GUILayout.BeginVertical();
        foreach (MiniGame game in ScriptableObjectSingleton<MiniGameCheatList>.Instance.games)
        {
            if (BaseCheatManager.Button(new GUIContent(game.name), size))
            {
                buildParameters.Add(game);
                // Also drops any location that was half-chosen in the level-balancing picker.
                currentLocation = null;
            }
        }
        GUILayout.EndVertical();

        return false;
    }

    private bool GetLocation(Vector2 size)
    {
        GUILayout.BeginHorizontal();

        LevelsManifest manifest = ScriptableObjectSingleton<LevelsManifest>.Instance;

        GUILayout.BeginVertical();
        foreach (Location location in manifest.GetLocations())
        {
            // Only locations without levels are offered here; locations with levels belong to the
            // level-balancing picker.
            if (!location.HasLevels && BaseCheatManager.Button(new GUIContent(location.name), size))
            {
                buildParameters.Add(location);
            }
        }
        GUILayout.EndVertical();

        // Flexible space pushes the column to the left of the row.
        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();

        return false;
    }

    bool GetLevelBalancing(Vector2 size)
    {
        GUILayout.BeginHorizontal();

        LevelsManifest manifest = ScriptableObjectSingleton<LevelsManifest>.Instance;

        GUILayout.BeginVertical();
        foreach (Location location in manifest.GetLocations())
        {
            if (location.HasLevels && BaseCheatManager.Button(new GUIContent(location.name), size))
            {
                currentLocation = location;
            }
        }
        GUILayout.EndVertical();

        GUILayout.BeginVertical();
        // The second column stays empty until a location has been chosen.
        if (currentLocation)
        {
            foreach (LevelComposition level in currentLocation.levels)
            {
                if (BaseCheatManager.Button( new GUIContent(level.balancing.name), size))
                {
                    buildParameters.Add(level.balancing);
                    // Clearing the location returns the picker to the location list for the next
                    // pick.
                    currentLocation = null;
                }
            }
        }
        GUILayout.EndVertical();


        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();

        return false;
    }
}
