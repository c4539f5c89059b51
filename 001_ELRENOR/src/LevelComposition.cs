/*
 * Describes a level's scene set: a balancing asset, extra scenes to add, scenes to remove, and
 * intro and outro cinematics. GetScenesComposition joins the shared scenes with the extras. When
 * requested, and when the intro is not skipped, it appends the intro's scenes. It subtracts
 * removeScenes last, so a removal takes effect whichever list supplied the scene.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelComposition
{
    //===========================================================
    //============== VARIABLES ==================================
    //===========================================================

    public LevelBalancing balancing;
    [SerializeField] private Composition extraScenes;
    [SerializeField] private Composition removeScenes;
    [SerializeField] public CinematicComposition intro;
    [SerializeField] public CinematicComposition outro;

    //===========================================================
    //============== PUBLIC PROPERTIES ==========================
    //===========================================================

    public string Name
    {
        // When no balancing asset is assigned, this returns the literal string "null".
        get { return (balancing ? balancing.name : "null"); }
    }

    /// <summary>
    /// These read balancing directly and have no fallback like the one Name has.
    /// </summary>
    public bool showShop => balancing.showShop;

    public bool challengeLevel => balancing.isChallenge;

    //===========================================================
    //============== PUBLIC FUNCTIONS ===========================
    //===========================================================

    public Composition GetScenesComposition(Composition commonScenes, CineDirectorController.eCinematicToPlay cineToPlay)
    {
        // The + operator builds a new Composition, so commonScenes is left unchanged. A scene that
        // appears in both lists appears twice in the result.
        Composition res = commonScenes + extraScenes;

        if (!LevelScheduler.LDSkipIntro())
        {
            switch (cineToPlay)
            {
            case CineDirectorController.eCinematicToPlay.intro:
                res += intro.levels;
                res += intro.characters;
                break;

            case CineDirectorController.eCinematicToPlay.none:
                break;

            default:
                // Any value other than intro or none, outro included, throws, but only when the
                // intro is not skipped.
                throw new ArgumentOutOfRangeException("cineToPlay", cineToPlay, null);
            }
        }

        // The subtraction matches through List.Contains on ScenePath, and it drops every
        // occurrence of a matched scene.
        res -= removeScenes;

        return res;
    }

    public Composition GetExtraScenes()
    {
        // This returns the stored instance itself, so any change the caller makes alters this
        // level's extras.
        return extraScenes;
    }

    //=======================================================
    //================== CONSTRUCTORS AND DESTRUCTORS =======
    //=======================================================

    public LevelComposition()
    {
        balancing = null;
        // With these defaults, a newly constructed level hands the composition operators no null
        // fields.
        intro = new CinematicComposition();
        outro = new CinematicComposition();
        extraScenes = new Composition();
        removeScenes = new Composition();
    }
}
