/*
 * Runs the intro and outro cinematics of a level, along with timelines started from gameplay. Game
 * events set which cinematic is chosen. OnCinematicCompositionChanged gives the director its
 * timeline asset, and the SetupAndPlay coroutine then prepares the scenes, plays the timeline and
 * watches it. Near the end it may switch to a tutorial timeline; afterwards it stops, unloads
 * scenes and reports the finish. A set of static flags (CinePlaying, disableCameraControll,
 * PlayOutroCinematic) and the cinematicToPlay/playedCinematic pair carry state between these steps
 * and the event handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;

public class CineDirectorController : DirectorController
{
    /// <summary>
    /// Names of children to search for under root objects whose upper-case name contains "LD".
    /// CleanSubLocations destroys any it finds before a cinematic plays.
    /// </summary>
    [SerializeField] private string[] LDObjectsToDestroy =
        new string[]
        {
            "Mice",
            "Objectives",
            "Challenges",
            "Upgrades",
        };

    public enum eCinematicToPlay
    {
        intro,
        outro,
        none
    }

    /// <summary>
    /// Set in OnEnable and cleared in OnDisable, so it is null while no controller is enabled.
    /// </summary>
    public static CineDirectorController Instance = null;

    // indicates that a cinematic is playing (intro or outro)
    public static bool CinePlaying = false;
    /// <summary>
    /// True for a timeline started by SetupForPlayFromGamePlay. SetupAndPlay then leaves the
    /// loading screen and the scenes alone and raises inGameCinematicFinished, and it resets this
    /// flag at the end.
    /// </summary>
    internal bool inGameCine = false;
    private CinematicsHolder currentCinematicsHolder;

    // indicates which cinematic is going to be played
    public eCinematicToPlay cinematicToPlay = eCinematicToPlay.intro;

    // indicates which cinematic was played last or none 
    public eCinematicToPlay playedCinematic = eCinematicToPlay.none;

    /// <summary>
    /// When true, SetupAndPlay does not raise the finish events at the end.
    /// FinishTimelineOnAnimaticEnd has to raise them once the animatic is over.
    /// </summary>
    public bool AnimaticIsPlayingDuringTimeline = false;
    /// <summary>
    /// Polled every frame by FinishOutro. The animatic's end callback clears it.
    /// </summary>
    public bool WaitingAnimaticPlaying = false;

    /// <summary>
    /// Reset to false at the start of SetupAndPlay. It is set to true in the last 0.2 s of a
    /// timeline that has no tutorial after it, and also after a skip.
    /// </summary>
    public static bool disableCameraControll = false;

    /// <summary>
    /// When set, SendCinematicFinishedEvent reports an outro whatever was played, and then clears
    /// this flag.
    /// </summary>
    public static bool PlayOutroCinematic;

    #region MonoBehavior

    /// <summary>
    /// The listeners are added under this object's context, the same key that OnDisable passes to
    /// UnregisterFromAllEvents.
    /// </summary>
    void OnEnable ()
    {
        using (GameEventSystem.Context (this))
        {
            var events = GameEventSystem.Events;

            events.levelReady.AddListener (OnLevelReady);
            events.cinematicRequested.AddListener (OnCinematicRequested);

            events.endOfShiftContinuePressed.AddListener (OnLevelFinished);
            events.cinematicSkipped.AddListener (SkipCinematic);
        }

        Instance = this;
    }

    /// <summary>
    /// Acts only for an intro tutorial holder or while the director holds the tutorial-after-story
    /// asset. In that case it raises timelineSkipDisable(true) unless the tutorial was already
    /// watched. With no LevelScheduler, wasTutorialWatched stays false, so skipping is disabled.
    /// </summary>
    private void SkipDisableCheck ()
    {
        if (currentCinematicsHolder == null)
        {
            return;
        }

        if (!currentCinematicsHolder.introTutorial &&
            Director.playableAsset != currentCinematicsHolder.TutorialAfterStoryAsset)
        {
            return;
        }

        bool wasTutorialWatched = false;

        if (Singleton<LevelScheduler>.Instance)
        {
            wasTutorialWatched = Singleton<LevelScheduler>.Instance.WasTutorialWatched ();
        }

        GameEventSystem.Events.timelineSkipDisable.Invoke (!wasTutorialWatched);
    }

    /// <summary>
    /// Uses the first CinematicsHolder found in the loaded scenes and expects one to exist.
    /// </summary>
    public static bool HasTutorialAfterIntro ()
    {
        CinematicsHolder cinematicsHolder = FindObjectOfType<CinematicsHolder> ();
        return cinematicsHolder.TutorialAfterStoryAsset != null;
    }

    void OnDisable ()
    {
        Instance = null;
        GameEventSystem.UnregisterFromAllEvents (this);
    }

    #endregion

    /// <summary>
    /// Resets playedCinematic and stores the composition in the base class field, which
    /// CinematicComposition reads back through levelComposition.
    /// </summary>
    public void SetupForComposition (LevelComposition lvlCompo,
        eCinematicToPlay cineToPlay = eCinematicToPlay.none)
    {
        cinematicToPlay = cineToPlay;
        playedCinematic = eCinematicToPlay.none;

        _levelComposition = lvlCompo;
    }

    /// <summary>
    /// Skipping an outro runs FinishOutro, which plays any after-timeline animatic and then signals
    /// outroFinished. Other skips go to the base class.
    /// </summary>
    protected override void SkipCinematic ()
    {
        if (cinematicToPlay == eCinematicToPlay.outro)
        {
            StartCoroutine (FinishOutro ());
        }
        else
        {
            base.SkipCinematic ();
        }
    }

    /// <summary>
    /// Requires SetupAndPlay to have set currentCinematicsHolder. If an animatic path is set, it
    /// waits frame by frame until the end callback clears the waiting flag.
    /// </summary>
    IEnumerator FinishOutro ()
    {
        if (!string.IsNullOrEmpty (currentCinematicsHolder.AnimaticOutroAfterTiemeline))
        {
            WaitingAnimaticPlaying = true;

            Action onEndCallback = () => { WaitingAnimaticPlaying = false; };
            AutoSingleton<GameStart>.Instance.test.PlayAnimatic (
                currentCinematicsHolder.AnimaticOutroAfterTiemeline, onEndCallback,
                false, currentCinematicsHolder.AnimaticInfo);
            while (WaitingAnimaticPlaying)
            {
                yield return new WaitForEndOfFrame ();
            }
        }

        GameEventSystem.Events.outroFinished.Invoke ();
    }


    /// <summary>
    /// Picks the first holder found. When checkAdditive is true, the last holder marked IsAdditive
    /// replaces it. It returns true only when a holder, a composition for cinematicToPlay and a
    /// timeline asset all exist; each false result leaves Director.playableAsset null.
    /// </summary>
    public bool OnCinematicCompositionChanged (bool checkAdditive = false)
    {
        CinematicsHolder cinematicsHolder = FindObjectOfType<CinematicsHolder> ();

        if (checkAdditive)
        {
            CinematicsHolder[] cinematics = FindObjectsOfType<CinematicsHolder> ();
            foreach (var aCine in cinematics)
            {
                if (aCine.IsAdditive)
                {
                    cinematicsHolder = aCine;
                }
            }
        }

        CinematicComposition cineCompo = CurrentCinematicComposition ();
        if (cinematicsHolder != null && cineCompo != null)
        {
            Director.playableAsset = cinematicsHolder.GetTimelineAssetFor (cinematicToPlay);
            if (Director.playableAsset == null)
            {
                return false;
            }

            return true;
        }

        Director.playableAsset = null;

        return false;
    }

    /// <summary>
    /// Runs the animatic to completion inside this coroutine, then reports the outro as finished
    /// without playing any timeline.
    /// </summary>
    public IEnumerator PlayOutroAnimatic (string animaticPath, AnimaticInfo animaticInfo)
    {
        yield return AutoSingleton<GameStart>.Instance.test.PlayAnimatics (animaticPath, null, false,
            animaticInfo);
        GameEventSystem.Events.outroFinished.Invoke ();
    }

    /// <summary>
    /// The gameplay timeline is handled as an intro, but the asset is assigned directly rather than
    /// taken from a CinematicsHolder.
    /// </summary>
    public void SetupForPlayFromGamePlay (TimelineAsset timelineAsset)
    {
        inGameCine = true;
        cinematicToPlay = eCinematicToPlay.intro;
        playedCinematic = eCinematicToPlay.none;

        Director.playableAsset = timelineAsset;
        StartCoroutine (SetupAndPlay ());
    }


    public CinematicComposition CurrentCinematicComposition ()
    {
        return CinematicComposition (cinematicToPlay);
    }


    /// <summary>
    /// Returns null when no composition is set or when cineToPlay is none.
    /// </summary>
    public CinematicComposition CinematicComposition (eCinematicToPlay cineToPlay)
    {
        if (levelComposition == null)
        {
            return null;
        }

        switch (cineToPlay)
        {
            case eCinematicToPlay.intro:
                return levelComposition.intro;
            case eCinematicToPlay.outro:
                return levelComposition.outro;
            default:
                return null;
        }
    }

    /// <summary>
    /// The cinematic to play at start is always the intro.
    /// </summary>
    public void OnLevelReady (LevelComposition lvlCompo)
    {
        // we know we're playing the intro because we are ready

        SetupForComposition (lvlCompo, GetCinematicToPlayAtStart ());
    }

    /// <summary>
    /// If nothing can be played, the loading screen is closed here, because SetupAndPlay will not
    /// run to close it.
    /// </summary>
    void OnCinematicRequested ()
    {
        if (OnCinematicCompositionChanged ())
        {
            StartCoroutine (SetupAndPlay ());
        }
        else
        {
            GameEventSystem.Events.requestCloseLoadingScreen.Invoke ();
            Director.playableAsset = null;
        }
    }

    /// <summary>
    /// Indexes past the end of the list, and null entries, are ignored.
    /// </summary>
    public void SummonEventPlayable (int index)
    {
        var playableList = Singleton<LevelScheduler>.Instance.CurrentLevel.IngamePlayableData;

        if (index > playableList.Count - 1 || playableList [index] == null)
        {
            return;
        }

        playableList [index].SummonPlayable ();
    }

    /// <summary>
    /// Disabling first saves each camera's clear flags and culling mask into the arrays at the same
    /// index, then blanks the camera. Enabling restores from those arrays, so disabling must come
    /// first and both arrays must be at least as long as cameras.
    /// </summary>
    private void EnableCams (bool enable, Camera[] cameras,
        CameraClearFlags[] clearFlags, int[] cullingMasks)
    {
        for (int i = 0; i < cameras.Length; i++)
        {
            var camera = cameras [i];
            if (enable)
            {
                camera.cullingMask = cullingMasks [i];
                camera.clearFlags = clearFlags [i];
            }
            else
            {
                clearFlags [i] = camera.clearFlags;
                cullingMasks [i] = camera.cullingMask;
                camera.cullingMask = 0;
                camera.clearFlags = CameraClearFlags.Nothing;
            }
        }
    }


    /// <summary>
    /// Pauses or resumes the gameplay scene and tells listeners about the freeze.
    /// </summary>
    public void FreezeGameplay (bool freeze)
    {
        InGameCinematicSceneLoader.Instance.PauseSceneWithoutShift (freeze);
        GameEventSystem.Events.freezeSceneOnOverlayDialog.Invoke (freeze);
    }

    /// <summary>
    /// Main playback coroutine. It prepares the scenes with time scale at 0, plays the timeline,
    /// polls it every frame until it ends or is skipped, then tears down and reports.
    /// </summary>
    public IEnumerator SetupAndPlay ()
    {
        currentCinematicsHolder = FindObjectOfType<CinematicsHolder> ();
        SkipDisableCheck ();

        disableCameraControll = false;
        CinePlaying = true;

        // Nothing to play: the loading screen is closed and the coroutine stops, leaving
        // CinePlaying true.
        if (cinematicToPlay == eCinematicToPlay.none)
        {
            Debug.LogError ("Playing no cinematic, whut?");
            GameEventSystem.Events.requestCloseLoadingScreen.Invoke ();
            yield break;
        }


        // An outro that has level scenes gets a loading screen while those scenes load.
        if (cinematicToPlay == eCinematicToPlay.outro &&
            CurrentCinematicComposition ().levels.Count () > 0)
        {
            GameEventSystem.Events.requestOpenLoadingScreen.Invoke ();
        }

        CheckPhoneAppUpdateCall (currentCinematicsHolder, cinematicToPlay);

        skipped = false;
        // Game time is frozen during scene setup and the previous time scale is restored after the
        // end of the next frame.
        float auxTimeScal = Time.timeScale;
        Time.timeScale = 0f;
        // Only outros load their scenes here.
        if (cinematicToPlay == eCinematicToPlay.outro)
        {
            yield return LoadScenesForCurrentCinematic ();
        }

        yield return null;
        // Must run before SpreadLocations, because it disables the CheckoutStations that
        // SpreadLocations uses to find scenes to place at the origin.
        CleanSubLocations ();


        SpreadLocations ();

        RebindTracks ();
        playedCinematic = cinematicToPlay;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Director.time = 0;
        yield return new WaitForEndOfFrame ();


        // The director time was set to 0 and a frame has passed before game time resumes.
        Time.timeScale = auxTimeScal;


        // apply the visibilities every time one of this cinematics starts
        Shop.LoadAndApplyAllLocationPurchases ();
        LevelVisibility.ApplyAllVisibilitiesFor (Singleton<LevelScheduler>.Instance.CurrentLevel);

        Director.Play ();

        if (cinematicToPlay == eCinematicToPlay.intro)
        {
            GameEventSystem.Events.introStarted.Invoke (inGameCine);
        }
        else if (cinematicToPlay == eCinematicToPlay.outro)
        {
            GameEventSystem.Events.outroStarted.Invoke (inGameCine);
        }


        if (!inGameCine)
        {
            GameEventSystem.Events.requestCloseLoadingScreen.Invoke ();
        }


        // Waits until the director has actually advanced, so the time check below does not act on
        // the moment before playback begins.
        while (Director.time < .01f)
        {
            yield return null;
        }


        skipped = false;

        // The loop ends on a skip or when time reaches duration. For example, with a duration of
        // 10 s, every frame from 9.8 s on tries to start the tutorial. When it starts, the
        // director switches asset and time goes back to 0, so the loop carries on with the
        // tutorial's duration, and tutorialPlayed stops it from starting twice.
        while (!skipped && Director.time < Director.duration)
        {
            if (Director.time + 0.2f >= Director.duration)
            {
                if (!StartTutorialTimeline ())
                {
                    // not in tutorial, disable controls to avoid the player looking the screen and waiting for the game to start
                    disableCameraControll = true;
                }
            }


            yield return null;
        }

        // case that the skip is generated from skip button
        if (skipped)
        {
            disableCameraControll = true;
        }

        GameEventSystem.Events.destroyTimelineProps.Invoke ();

        Director.Stop ();

        // Visibilities are applied again after the timeline stops.
        LevelVisibility.ApplyAllVisibilitiesFor (Singleton<LevelScheduler>.Instance.CurrentLevel);


        // Only cinematics not started from gameplay unload their scenes. Balloons are cleared
        // unless the scene loader is paused.
        if (!inGameCine)
        {
            if (!InGameCinematicSceneLoader.Instance.Pause)
            {
                BalloonManager.ClearAllBalloons ();
            }

            yield return UnloadScenesForCurrentCinematic ();
        }

        CinePlaying = false;

        if (inGameCine)
        {
            GameEventSystem.Events.inGameCinematicFinished.Invoke ();
            inGameCine = false;
        }
        // the cinematic ends only when the animatics ends except if the cinematic does not have an animatic
        else if (!AnimaticIsPlayingDuringTimeline)
        {
            SendCinematicFinishedEvent ();
        }
    }

    /// <summary>
    /// Raises nothing while the tutorial asset is loaded. Otherwise it raises the holder's app
    /// unlock event, but only when the holder flags one and its cinematic type matches.
    /// </summary>
    void CheckPhoneAppUpdateCall (CinematicsHolder holder, eCinematicToPlay cineToPlay)
    {
        if (holder.TutorialAfterStoryAsset == Director.playableAsset)
        {
            return;
        }

        if (holder.phoneAppNextUnlock && cineToPlay == holder.cineType)
        {
            switch (holder.appType)
            {
                case LanriTec.PhonePopup.PhoneApp.Snapgram:
                    GameEventSystem.Events.OnSnapgramPostUnlocked.Invoke (
                        Singleton<LevelScheduler>.Instance
                            .CurrentLevel);
                    break;
                case LanriTec.PhonePopup.PhoneApp.Twinkle:
                    GameEventSystem.Events.OnTwinkleChatUnlocked.Invoke (
                        holder.TwinkleChatId);
                    break;
            }
        }
    }

    /// <summary>
    /// Never runs during in-game cinematics. Each holder's tutorial timeline starts once, because
    /// tutorialPlayed is set before it starts.
    /// </summary>
    public bool StartTutorialTimeline ()
    {
        if (inGameCine)
        {
            return false;
        }

        CinematicsHolder cinematicsHolder = FindObjectOfType<CinematicsHolder> ();
        if (cinematicsHolder.TutorialAfterStoryAsset != null && !cinematicsHolder.tutorialPlayed)
        {
            cinematicsHolder.tutorialPlayed = true;
            StartTutorialTimeline (cinematicsHolder.TutorialAfterStoryAsset);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Requires currentCinematicsHolder, which SetupAndPlay sets.
    /// </summary>
    public bool IsPlayingTutorial ()
    {
        return Director.playableAsset == currentCinematicsHolder.TutorialAfterStoryAsset;
    }

    /// <summary>
    /// Stops the director, swaps in the tutorial asset, rebinds the tracks for that asset and plays
    /// it from 0. The skip check runs again because it depends on the asset that is now loaded.
    /// </summary>
    void StartTutorialTimeline (TimelineAsset ts)
    {
        skipped = false;

        Director.Stop ();

        Director.playableAsset = ts;
        RebindTracks ();

        Director.time = 0f;
        Director.Play ();
        GameEventSystem.Events.tutorialStarted.Invoke ();
        GameEventSystem.Events.tutorialAfterTimelineStarted.Invoke ();
        SkipDisableCheck ();
    }

    public void FinishTimelineOnAnimaticEnd ()
    {
        SendCinematicFinishedEvent ();
    }

    /// <summary>
    /// Reports intro or outro completion. For an intro of a tutorial holder it also reports whether
    /// the tutorial was skipped or finished. It then resets playedCinematic and the sleep timeout,
    /// and closes any open additive cinematic scene.
    /// </summary>
    private void SendCinematicFinishedEvent ()
    {
        var events = GameEventSystem.Events;

        if (PlayOutroCinematic)
        {
            playedCinematic = eCinematicToPlay.outro;
            PlayOutroCinematic = false;
        }

        if (playedCinematic == eCinematicToPlay.intro)
        {
            events.introFinished.Invoke ();

            if (currentCinematicsHolder.IsTutorial ())
            {
                if (skipped)
                {
                    GameEventSystem.Events.tutorialSkipped.Invoke ();
                }
                else
                {
                    GameEventSystem.Events.tutorialFinished.Invoke ();
                }

                if (Singleton<LevelScheduler>.Instance != null)
                {
                    GameEventSystem.Events.tutorialFinishedForBalancing.Invoke (
                        Singleton<LevelScheduler>.Instance.CurrentLevel);
                }
            }
        }
        else if (playedCinematic == eCinematicToPlay.outro)
        {
            events.outroFinished.Invoke ();
        }

        playedCinematic = eCinematicToPlay.none;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        if (InGameCinematicSceneLoader.Instance.IsAdditiveSceneOpened ())
        {
            InGameCinematicSceneLoader.Instance.CloseCinematic ();
        }
    }

    /// <summary>
    /// An outro animatic takes priority over the outro timeline. Otherwise the composition is
    /// switched to location.levels at the index the manifest returns for the current level. If no
    /// timeline is available, outroFinished is raised at once.
    /// </summary>
    private void OnLevelFinished ()
    {
        CinematicsHolder ch = FindObjectOfType<CinematicsHolder> ();
        string p = ch.GetAnimaticPath (eCinematicToPlay.outro);
        if (!string.IsNullOrEmpty (p))
        {
            StartCoroutine (PlayOutroAnimatic (p, ch.AnimaticInfo));
        }
        else
        {
            cinematicToPlay = eCinematicToPlay.outro;


            Location location;
            int outroIndex = ScriptableObjectSingleton<LevelsManifest>.Instance
                .GetLocationAndBalancingIndex (
                    Singleton<LevelScheduler>.Instance.CurrentLevel,
                    out location);
            _levelComposition = location.levels [outroIndex];
            if (OnCinematicCompositionChanged ())
            {
                StartCoroutine (SetupAndPlay ());
            }
            else
            {
                GameEventSystem.Events.outroFinished.Invoke ();
            }
        }
    }


    /// <summary>
    /// Does nothing when no holder is found or when cine is none.
    /// </summary>
    public void SetTimelineAsset (eCinematicToPlay cine, TimelineAsset asset)
    {
        CinematicsHolder ch = FindObjectOfType<CinematicsHolder> ();
        if (ch)
        {
            if (cine == eCinematicToPlay.intro)
            {
                ch.IntroAsset = asset;
            }
            else if (cine == eCinematicToPlay.outro)
            {
                ch.OutroAsset = asset;
            }
        }
    }

    /// <summary>
    /// Unloads each loaded level or character scene of the current composition, one after another,
    /// then releases unused assets.
    /// </summary>
    IEnumerator UnloadScenesForCurrentCinematic ()
    {
        CinematicComposition currentCinematicComposition = CurrentCinematicComposition ();
        if (currentCinematicComposition == null)
        {
            yield break;
        }

        var paths = currentCinematicComposition.levels + currentCinematicComposition.characters;

        List<ScenePath> scenePaths = paths.scenePaths;

        for (int i = 0; i < scenePaths.Count; i++)
        {
            ScenePath aScenePath = scenePaths [i];
            if (SceneManager.GetSceneByPath (aScenePath.path).isLoaded)
            {
                yield return SceneManager.UnloadSceneAsync (SceneManager.GetSceneByPath (aScenePath.path));
            }
        }

        yield return Resources.UnloadUnusedAssets ();
    }

    /// <summary>
    /// The match is case-insensitive: "Level_ld" becomes "LEVEL_LD", which matches. Children named
    /// in LDObjectsToDestroy are destroyed, and the first CheckoutStation under the root is
    /// disabled.
    /// </summary>
    void CleanSubLocations ()
    {
        CinematicComposition cineCompo = CurrentCinematicComposition ();
        var paths = cineCompo.levels;

        List<ScenePath> scenePaths = paths.scenePaths;

        for (int i = 0; i < scenePaths.Count; i++)
        {
            ScenePath aScenePath = scenePaths [i];
            Scene scene = SceneManager.GetSceneByPath (aScenePath.path);
            if (!scene.isLoaded)
            {
                continue;
            }


            foreach (GameObject aRootObject in scene.GetRootGameObjects ())
            {
                string upCaseName = aRootObject.name.ToUpper ();
                if (upCaseName.Contains ("LD"))
                {
                    foreach (string toDestroy in LDObjectsToDestroy)
                    {
                        Transform destroyTransform = aRootObject.transform.Find (toDestroy);
                        if (destroyTransform)
                        {
                            Destroy (destroyTransform.gameObject);
                        }
                    }


                    CheckoutStation cStationTest =
                        aRootObject.GetComponentInChildren<CheckoutStation> ();
                    if (cStationTest)
                    {
                        cStationTest.enabled = false;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Loaded level scenes are placed along x at multiples of spacingBetweenLocations. With a
    /// spacing of 50, the first loaded scene goes to x=50 and the second to x=100; scenes that are
    /// not loaded do not use up a slot. NavmeshGround roots are destroyed before the move. Scenes
    /// of enabled CheckoutStations that are not in the composition are moved to the origin.
    /// </summary>
    public void SpreadLocations ()
    {
        CinematicComposition cineCompo = CurrentCinematicComposition ();
        int xSpace = cineCompo.spacingBetweenLocations;
        int xIncrement = xSpace;

        List<Scene> scenes = new List<Scene> ();
        foreach (var aCStation in FindObjectsOfType<CheckoutStation> ())
        {
            if (aCStation.enabled)
            {
                scenes.Add (aCStation.gameObject.scene);
            }
        }


        var paths = cineCompo.levels;

        List<ScenePath> scenePaths = paths.scenePaths;

        for (int i = 0; i < scenePaths.Count; i++)
        {
            ScenePath aScenePath = scenePaths [i];
            Scene scene = SceneManager.GetSceneByPath (aScenePath.path);
            if (!scene.isLoaded)
            {
                continue;
            }

            if (scenes.Contains (scene))
            {
                scenes.Remove (scene);
            }

            for (int j = 0; j < scene.GetRootGameObjects ().Length; ++j)
            {
                GameObject aRootObject = scene.GetRootGameObjects () [j];

                if (aRootObject.GetComponent<NavmeshGround> () != null)
                {
                    DestroyImmediate (aRootObject);
                }
            }

            scene.MoveRootObjectsTo (new Vector3 (xIncrement, 0, 0));

            xIncrement += xSpace;
        }

        // More than one leftover scene means several locations share the origin.
        if (scenes.Count > 1)
        {
            Debug.LogWarning ("There is more than one location to be moved at position (0,0,0)");
        }

        for (int i = 0; i < scenes.Count; i++)
        {
            Scene aScene = scenes [i];
            aScene.MoveRootObjectsTo (Vector3.zero);
        }

        GameEventSystem.Events.locationLayoutModified.Invoke ();
    }

    /// <summary>
    /// Loads the level and character scenes of the current composition together. With no
    /// composition it does nothing.
    /// </summary>
    IEnumerator LoadScenesForCurrentCinematic ()
    {
        CinematicComposition currentCinematicComposition = CurrentCinematicComposition ();
        if (currentCinematicComposition == null)
        {
            yield break;
        }

        var paths = currentCinematicComposition.levels + currentCinematicComposition.characters;

        yield return paths.LoadAdditional ();
    }

    /// <summary>
    /// Always returns intro.
    /// </summary>
    public static eCinematicToPlay GetCinematicToPlayAtStart ()
    {
        return eCinematicToPlay.intro;
    }

    /// <summary>
    /// Returns null when the director holds no asset or holds one that is not a TimelineAsset.
    /// </summary>
    public TimelineAsset GetTimelineAsset ()
    {
        return Director.playableAsset as TimelineAsset;
    }
}
