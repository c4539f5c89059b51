using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using PellaNo;
using UnityEngine;

/// <summary>
/// Runs the level being played, from its loaded scenes to the way out: levelLoaded, levelReady,
/// the intro, the shop, startOfShift, the customers of the balancing on the level clock,
/// endOfShift and levelFinished with the result popup, then, after the outro, the world map.
/// It exists only while a level is played.
/// </summary>
public class LevelScheduler : Singleton<LevelScheduler>
{
    /// <summary>
    /// The level clock in milliseconds. It is set back to 0 when the shift starts, so it reads the
    /// time since the start of the shift, and it stops while the level is paused, held by a
    /// minigame, or over.
    /// </summary>
    public static int levelTime;
    public static float floatLevelTime;

    /// <summary>
    /// Seconds of level time that passed this frame; 0 while the level clock is stopped.
    /// </summary>
    public static float floatLevelDeltaTime;

    /// <summary>
    /// Level-design switch: levels start without their intro cinematic.
    /// </summary>
    [EditorPrefs]
    public static bool skipIntro;

    private const string TutorialWatchedKey = "TutorialWatched_";

    private LevelComposition composition;
    private List<CustomerParameters> customersToSpawn = new List<CustomerParameters>();
    private int spawnedCount;
    // Customers asked for and not gone yet.
    private int customersInLevel;

    private bool introFinished;
    private bool shoppingFinished;
    private bool shiftRunning;
    private bool levelEnd;
    private bool inMinigame;
    private bool leaving;
    private bool left;

    private ResultScreenPopup resultPopup;

    public LevelBalancing CurrentLevel { get; private set; }

    /// <summary>
    /// Set by ScreenRatio from the scenes that are loaded.
    /// </summary>
    public bool IsBar { get; set; }
    public bool IsOffice { get; set; }

    /// <summary>
    /// A popup over the level holds the level clock while this is set.
    /// </summary>
    public bool PausedInUi { get; set; }

    public static bool LDSkipIntro()
    {
        return Application.isEditor && skipIntro;
    }

    /// <summary>
    /// Stars for a score: one for each of the balancing's star scores it reaches.
    /// </summary>
    public static int GetStarsObtained(LevelBalancing balancing, int score)
    {
        int stars = 0;
        while (stars < balancing.starScore.Length && score >= balancing.starScore[stars])
        {
            stars++;
        }
        return stars;
    }

    /// <summary>
    /// Leaves the level being played and plays it again from its loading.
    /// </summary>
    public static void RestartLevel()
    {
        LevelBalancing level = Instance.CurrentLevel;

        GameEventSystem.Events.restartLevel.Invoke();
        StopCurrentLevel();
        LevelsManifest.StartLevel(level);
    }

    /// <summary>
    /// Stops the level being played and clears it (levelLeft, onClearLevel); the caller loads what
    /// comes next.
    /// </summary>
    public static void StopCurrentLevel()
    {
        if (Instance)
        {
            Instance.Leave();
        }
    }

    /// <summary>
    /// Plays the level whose scenes have just been loaded.
    /// </summary>
    public void Play(LevelComposition levelComposition)
    {
        composition = levelComposition;
        CurrentLevel = levelComposition.balancing;

        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.introFinished.AddListener(OnIntroFinished);
            events.shoppingFinished.AddListener(OnShoppingFinished);
            events.aboutToOpenMinigame.AddListener(OnMinigameOpening);
            events.miniGameFinished.AddListener(OnMinigameFinished);
            events.customerExit.AddListener(OnCustomerExit);
            events.tutorialFinishedForBalancing.AddListener(OnTutorialFinished);
            events.outroFinished.AddListener(OnOutroFinished);
        }

        StartCoroutine(PlayLevel());
    }

    private IEnumerator PlayLevel()
    {
        SetLevelTime(0);

        // One frame lets the objects of the new scenes run their Start before the level events.
        yield return null;

        var events = GameEventSystem.Events;
        events.levelLoaded.Invoke(composition);
        events.levelReady.Invoke(composition);

        yield return PlayIntro();

        if (CurrentLevel.isGameIntro)
        {
            FinishGameIntro();
            yield break;
        }

        if (composition.showShop && Shop.Instance)
        {
            shoppingFinished = false;
            events.openShop.Invoke();
            while (!shoppingFinished)
            {
                yield return null;
            }
        }

        // The customers come in the order of their time.
        List<CustomerParameters> customerList = CurrentLevel.customerOrderList;
        customersToSpawn = customerList == null ? new List<CustomerParameters>() : customerList.OrderBy(c => c.time).ToList();
        spawnedCount = 0;
        customersInLevel = 0;

        SetLevelTime(0);
        shiftRunning = true;
        events.startOfShift.Invoke(composition);
    }

    /// <summary>
    /// Asks CineDirectorController for the intro and waits for introFinished. When no intro plays,
    /// the level gets what an intro applies as it starts, and the intro counts as finished at once.
    /// </summary>
    private IEnumerator PlayIntro()
    {
        introFinished = false;

        if (!LDSkipIntro())
        {
            GameEventSystem.Events.cinematicRequested.Invoke();

            // The director keeps a timeline only when it plays one; otherwise it has closed the
            // loading screen.
            CineDirectorController director = CineDirectorController.Instance;
            if (director)
            {
                if (director.Director.playableAsset)
                {
                    while (!introFinished)
                    {
                        yield return null;
                    }
                }
                else
                {
                    ApplyPurchasesAndVisibilities();
                    GameEventSystem.Events.introFinished.Invoke();
                }
                yield break;
            }
        }

        ApplyPurchasesAndVisibilities();
        GameEventSystem.Events.requestCloseLoadingScreen.Invoke();
        GameEventSystem.Events.introFinished.Invoke();
    }

    /// <summary>
    /// The bought upgrades and the level's visibilities, as CineDirectorController applies them when
    /// an intro timeline starts.
    /// </summary>
    private void ApplyPurchasesAndVisibilities()
    {
        if (Shop.Instance)
        {
            Shop.LoadAndApplyAllLocationPurchases();
        }
        LevelVisibility.ApplyAllVisibilitiesFor(CurrentLevel);
    }

    private void Update()
    {
        if (left)
        {
            floatLevelDeltaTime = 0;
            return;
        }

        floatLevelDeltaTime = IsClockStopped() ? 0 : Time.deltaTime;
        SetLevelTime(floatLevelTime + floatLevelDeltaTime * 1000f);

        if (!shiftRunning)
        {
            return;
        }

        SpawnCustomers();

        if (levelTime >= CurrentLevel.serviceDuration)
        {
            EndLevel();
        }
    }

    private static void SetLevelTime(float milliseconds)
    {
        floatLevelTime = milliseconds;
        levelTime = (int) milliseconds;
    }

    private bool IsClockStopped()
    {
        return levelEnd || inMinigame || PausedInUi || InGameCinematicSceneLoader.Instance.Pause;
    }

    /// <summary>
    /// Asks for every customer whose time has come. A customer whose order needs a persistent
    /// customer is given to one already in the level.
    /// </summary>
    private void SpawnCustomers()
    {
        var events = GameEventSystem.Events;
        while (spawnedCount < customersToSpawn.Count && customersToSpawn[spawnedCount].time <= levelTime)
        {
            CustomerParameters customer = customersToSpawn[spawnedCount++];
            customersInLevel++;
            if (customer.IsPersistant())
            {
                events.findPersistentCustomer.Invoke(customer);
            }
            else
            {
                events.spawnCustomer.Invoke(customer);
            }
        }
    }

    /// <summary>
    /// The shift is over: the end events, then the result popup (the challenge one for a
    /// challenge).
    /// </summary>
    private void EndLevel()
    {
        shiftRunning = false;
        levelEnd = true;

        var events = GameEventSystem.Events;
        events.endOfShift.Invoke();
        events.cleanBonusCheck.Invoke();
        events.levelFinished.Invoke();

        if (CurrentLevel.isChallenge)
        {
            resultPopup = PopupManager.PopWindow(PopupManager.popupList.endOfChallengePopup);
        }
        else
        {
            resultPopup = PopupManager.PopWindow(PopupManager.popupList.endOfShiftPopup);
        }
        resultPopup.Initialize();
    }

    /// <summary>
    /// After the result and the outro, the paywall is offered when the level was the last free
    /// one; closing it, or having no paywall, returns to the world map.
    /// </summary>
    private void OnOutroFinished()
    {
        if (!levelEnd || leaving)
        {
            return;
        }

        leaving = true;
        IAPManager.PostLevelPaywall(CurrentLevel, unlocked =>
        {
            StopCurrentLevel();
            LevelsManifest.LoadWorldMap();
        });
    }

    /// <summary>
    /// The game intro is only its cinematic: it goes on to the first level on a first launch, and
    /// back to the world map otherwise.
    /// </summary>
    private void FinishGameIntro()
    {
        PlayerData.SaveInt(GameStart.PLAYED_INTRO_KEY, 1);
        GameEventSystem.Events.gameIntroFinished.Invoke();
        Leave();

        if (GameStart.FirstLaunch)
        {
            AutoSingleton<GameStart>.Instance.OnGameIntroSkippedOrFinished();
        }
        else
        {
            LevelsManifest.LoadWorldMap();
        }
    }

    private void Leave()
    {
        if (left)
        {
            return;
        }

        left = true;
        shiftRunning = false;
        StopAllCoroutines();

        GameEventSystem.Events.levelLeft.Invoke();
        GameEventSystem.Events.onClearLevel.Invoke();
    }

    private void OnDestroy()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
        SetLevelTime(0);
        floatLevelDeltaTime = 0;
    }

    private void OnIntroFinished()
    {
        introFinished = true;
        CurrentLevel.IntroPlayed = true;
    }

    private void OnShoppingFinished()
    {
        shoppingFinished = true;
    }

    private void OnMinigameOpening(MiniGame miniGame)
    {
        inMinigame = true;
    }

    private void OnMinigameFinished(MiniGame miniGame)
    {
        inMinigame = false;
    }

    /// <summary>
    /// A companion leaves with its customer and is not counted; a null customer is a persistent
    /// customer request that no one could take.
    /// </summary>
    private void OnCustomerExit(Customer customer)
    {
        if (customer && customer.IsDummy)
        {
            return;
        }
        customersInLevel = Mathf.Max(0, customersInLevel - 1);
    }

    private void OnTutorialFinished(LevelBalancing balancing)
    {
        PlayerData.SaveInt(TutorialWatchedKey + balancing.name, 1);
    }

    public bool WasTutorialWatched()
    {
        return PlayerData.HasKey(TutorialWatchedKey + CurrentLevel.name);
    }

    public bool IsInMinigame()
    {
        return inMinigame;
    }

    public bool IsPlayingCinematic()
    {
        return CineDirectorController.CinePlaying;
    }

    /// <summary>
    /// A timeline summoned from gameplay is playing over the shift.
    /// </summary>
    public bool IsPlayingGameplayEvent()
    {
        return CineDirectorController.Instance && CineDirectorController.Instance.inGameCine;
    }

    public bool IsLevelEnd()
    {
        return levelEnd;
    }

    /// <summary>
    /// The shift is being played: running, not held, and no cinematic over it.
    /// </summary>
    public bool ShouldUpdate()
    {
        return shiftRunning && !IsClockStopped() && !IsPlayingCinematic();
    }

    /// <summary>
    /// All the level's customers have come and only one is still in the level.
    /// </summary>
    public bool IsLastCustomer()
    {
        return spawnedCount >= customersToSpawn.Count && customersInLevel <= 1;
    }

    /// <summary>
    /// Part of the shift played, from 0 to 1; 0 before the shift.
    /// </summary>
    public float GetLevelProgressPercentage()
    {
        if (!shiftRunning && !levelEnd)
        {
            return 0;
        }
        return Mathf.Clamp01((float) levelTime / CurrentLevel.serviceDuration);
    }

    public ResultScreenPopup GetResultPopup()
    {
        return resultPopup;
    }
}
