/*
 * Boots the game and routes level starts through the loading screen. Awake keeps the object alive
 * across scenes, hides the cheat menu, forces a remote settings refresh and creates a Reporter if
 * none exists. Start chooses between the intro and the first location. StartLevel and
 * StartLocation only record a target and request the loading screen; the level or location
 * actually starts in OnLoadingScreenOpened, once that screen reports it is open.
 */
using System.Collections;
using Achievements;
using ELRENOR;
using UnityEngine;


public class GameStart : AutoSingleton<GameStart>
{
    /// <summary>
    /// Both keys live in PlayerData. STARTED_INTRO_KEY is written when the intro begins, while
    /// PLAYED_INTRO_KEY is only read here.
    /// </summary>
    public const string PLAYED_INTRO_KEY = "playedIntro";
    public const string STARTED_INTRO_KEY = "startedIntro";
    /// <summary>
    /// Set only when Start launches the intro. FirstStartCheck reads it to decide whether the first
    /// gameplay level follows the intro.
    /// </summary>
    public static bool FirstLaunch;
    [SerializeField]
    private Reporter reporterPrefab;
    [SerializeField]
    private bool playIntroInEditor;
    [SerializeField]
    private bool forceIntroTest;
    [SerializeField]
    private bool alwaysPlayIntroInEditor;
    [SerializeField]
    private LevelBalancing introBalancing;
    [SerializeField]
    private LevelBalancing firstGameplayLevel;
    public TestAnimaticPlayer test;
    private Location locationToStart;
    private Location startedLocation;
    private int startLevelIndex;

    public LevelBalancing FirstGameplayLevel
    {
        get { return firstGameplayLevel; }
    }

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
        CheatManager.Instance.Show = false;


        RemoteSettings.ForceUpdate();

        // Only creates a Reporter when the scene has none, so the game never holds two.
        var reporterInstance = FindObjectOfType<Reporter>();

        if (!reporterInstance)
        {
            if (reporterPrefab)
                Instantiate(reporterPrefab);
        }
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.loadingScreenOpened.AddListener(OnLoadingScreenOpened);
        }
    }

    IEnumerator Start()
    {
        yield return null;

        var levelsManifest = ScriptableObjectSingleton<LevelsManifest>.Instance;

        // The first run, or a forced test, waits one more frame and plays the game intro, which
        // goes on to the first gameplay level; later runs load the first location.
        if (!PlayerData.HasKey(GameStart.STARTED_INTRO_KEY) && !PlayerData.HasKey(PLAYED_INTRO_KEY) || forceIntroTest)
        {
            yield return null;
            FirstLaunch = true; PlayGameIntro("firstLaunch");
        }
        else
            levelsManifest.LoadFirstLocation();


        // Stops the device screen from dimming or sleeping while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        CreateAchievementTrackingSystem();
    }

    static void CreateAchievementTrackingSystem()
    {
        AchievementsTracker.GetInstance();
    }

    public void PlayGameIntro(string from)
    {
        // Saving this key before anything loads means a later launch that finds it loads the first
        // location instead of replaying the intro.
        PlayerData.SaveInt(STARTED_INTRO_KEY, 1);
        GameEventSystem.Events.requestOpenLoadingScreen.Invoke();
        LevelsManifest.StartLevel(introBalancing, false);
        
        GameEventSystem.Events.gameIntroStarted.Invoke(from);
    }
    public void OnGameIntroSkippedOrFinished() 
    {
        GameEventSystem.Events.requestOpenLoadingScreen.Invoke();
        FirstStartCheck();
    }
    /// <summary>
    /// Outside a first launch this starts nothing, so the loading screen requested by
    /// OnGameIntroSkippedOrFinished is left for some other request to use.
    /// </summary>
    public void FirstStartCheck()
    {
        if(FirstLaunch)
        {
            LevelsManifest.StartLevel(GameStart.Instance.FirstGameplayLevel, false);
        }
    }


    /// <summary>
    /// If no target is pending, the loading screen was opened for something else and is ignored. An
    /// index of 0 or more starts that level; -1 starts the whole location. The target is cleared
    /// afterwards so a later loading screen does not start it again.
    /// </summary>
    void OnLoadingScreenOpened()
    { 
        if (!locationToStart)
        {
            return;
        }

        StartCoroutine(startLevelIndex >= 0 ? locationToStart.StartLevel(startLevelIndex) : locationToStart.StartLocation());
        startedLocation = locationToStart;
        locationToStart = null;
    }

    public void StartLevel(Location location, int levelIndex)
    { 
        locationToStart = location;
        // Cleared until the loading screen opens, so GetStartedLocation returns null while the
        // start is pending.
        startedLocation = null;
        startLevelIndex = levelIndex;
        GameEventSystem.Events.requestOpenLoadingScreen.Invoke();
    }

    public void StartLocation(Location location)
    {
        locationToStart = location;
        startedLocation = null;
        startLevelIndex = -1;
        GameEventSystem.Events.requestOpenLoadingScreen.Invoke();
    }

    public Location GetStartedLocation()
    {
        return startedLocation;
    }
}
