/*
 * Turns GameEventSystem events into AppsFlyer rich events, each a string-to-string dictionary
 * built from the event argument plus level, level type and episode read from LevelScheduler,
 * ScoreSystem and CineDirectorController. Start configures the SDK and keeps the object across
 * scene loads, while OnEnable registers the listeners; both do nothing when Config.isDisableSDKs
 * is set, and OnDisable unregisters everything. Two fields carry state between events:
 * cinematicPlaying decides whether an intro or outro finish is reported, and lastLevelForAd holds
 * the level given when an ad starts so the later watched or closed event can report it.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

/// <summary>
/// Track analytics using the library AppsFlyer
/// </summary>
public class AppsflyerManager : MonoBehaviour
{
    /// <summary>
    /// Set by OnAdStarted or OnAdUnavailable, read by BaseAdEventDictionary, and cleared after the
    /// unavailable, watched and closed events. A watched or closed event with no preceding start
    /// therefore reports level -1 and type "unknown".
    /// </summary>
    LevelBalancing lastLevelForAd;

    #region const function

    /// <summary>
    /// Parameter keys and values shared by several events, so level, type and episode keep the same
    /// names across reports.
    /// </summary>
    const string LEVEL_TYPE_KEY = "level_type";

    const string LEVEL_REGULAR = "regular";
    const string LEVEL_CHALLENGE = "challenge";
    const string LEVEL_PLAYED_KEY = "level_played";
    const string STORY_COMPLETED_KEY = "story_finished";
    const string LEVEL_KEY = "level";
    const string STORY_NAME_KEY = "story_name";
    const string EPISODE_KEY = "episode";
    const string TUTORIAL_COMPLETED_KEY = "tutorial_finished";


    /// <summary>
    /// Turned into the "skipped" parameter by IsSkipped.
    /// </summary>
    enum eSkippedOrCompleted
    {
        skipped,
        completed
    }

    #endregion

    //helpers variables

    bool cinematicPlaying;

    #region monobehavior lifecycle

    private void Start()
    {
        // The same check guards OnEnable, which Unity runs before Start, so with SDKs disabled
        // neither the SDK setup nor any listener happens.
        if (PersistentSingleton<Config>.Instance.isDisableSDKs)
        {
            DebugLogger.Log("Appslfyer disable because json disable it");
            return;
        }

        DebugLogger.Log("Starting appsflyer manager");
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setIsDebug(true);
        // Keeps the manager and its registered listeners alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    System.Collections.IEnumerator TrackAppOpened()
    {
        yield return new WaitForSeconds(1f);
        TrackSimpleEvent("app_opened");
    }

    void OnEnable()
    {
        if (PersistentSingleton<Config>.Instance.isDisableSDKs)
        {
            DebugLogger.Log("Appslfyer disable because json disable it");
            return;
        }
        
        DebugLogger.Log("Enabling appsflyer manager");
        // Listeners are added inside a GameEventSystem.Context scope for this component; OnDisable
        // removes them with UnregisterFromAllEvents(this), and re-enabling adds them again.
        using (GameEventSystem.Context(this)) {
            GameEventSystem.Events.introStarted.AddListener(OnCinematicStarted);
            GameEventSystem.Events.outroStarted.AddListener(OnCinematicStarted);
            GameEventSystem.Events.cinematicSkipped.AddListener(OnStorySkipped);
            GameEventSystem.Events.introFinished.AddListener(OnIntroFinished);
            GameEventSystem.Events.outroFinished.AddListener(OnOutroFinished);

            GameEventSystem.Events.tutorialStarted.AddListener(OnTutorialStarted);
            GameEventSystem.Events.tutorialFinished.AddListener(OnTutorialCompleted);
            GameEventSystem.Events.tutorialSkipped.AddListener(OnTutorialSkipped);
            GameEventSystem.Events.tutorialNotStarted.AddListener(OnTutorialNotStarted);

            GameEventSystem.Events.gameIntroStarted.AddListener(OnGameIntroStarted);
            GameEventSystem.Events.gameIntroFinished.AddListener(OnGameIntroFinished);
            GameEventSystem.Events.animaticFinished.AddListener(OnAnimaticFinished);
            GameEventSystem.Events.startOfShift.AddListener(OnStartOfShift);
            GameEventSystem.Events.onResultScreen.AddListener(OnResultScreen);

            //my achievements
            GameEventSystem.Events.snapgramAnalytics.AddListener(OnSnapgramUnlock);

            GameEventSystem.Events.storybookAnalytics.AddListener(OnStroybookUnlock);

            GameEventSystem.Events.twinkleAnalytics.AddListener(OnTwinkleClick);

            GameEventSystem.Events.upgradeBought.AddListener(OnUpgradeBought); 

            GameEventSystem.Events.onAchievement.AddListener(OnAchievement);

            GameEventSystem.Events.achievementPageUnlocked.AddListener(OnAchievementPageUnlocked);

            //settings

            GameEventSystem.Events.howToPlayPressed.AddListener(OnHowToPlay);

            GameEventSystem.Events.moreGamesPressed.AddListener(OnMoreGames);

            GameEventSystem.Events.shareButtonPressed.AddListener(OnShareButtonPressed);

            GameEventSystem.Events.onProfileSelected.AddListener(OnProfileSelected);

            GameEventSystem.Events.onLocalizationChange.AddListener(OnLanguageChanged);

            GameEventSystem.Events.miniGameAboutToClose.AddListener(OnMinigameFinished);

            GameEventSystem.Events.OnPaywallShowed.AddListener(OnPaywallShowed);
            GameEventSystem.Events.OnInAppPurchaseValidated.AddListener(OnInAppPurchaseValidated);

            GameEventSystem.Events.OnAdSkipped.AddListener(OnAdSkipped);
            GameEventSystem.Events.OnAdStarted.AddListener(OnAdStarted);
            GameEventSystem.Events.OnAdUnavailable.AddListener(OnAdUnavailable);
            GameEventSystem.Events.OnAdWatched.AddListener(OnAdWatched);

        }
    }

    /// <summary>
    /// Sends "snapgram_unlocked" with the event's string as the post number.
    /// </summary>
    void OnSnapgramUnlock(string str)
    {
        Dictionary<string, string> analyticsEvent = new Dictionary<string, string>();
        analyticsEvent.Add("post_number", str);
        AppsFlyer.trackRichEvent("snapgram_unlocked", analyticsEvent);
    }

    /// <summary>
    /// Sends "Tier_reward_unlocked" with the event's string as the tier.
    /// </summary>
    void OnStroybookUnlock(string str)
    {
        Dictionary<string, string> analyticsEvent = new Dictionary<string, string>();
        analyticsEvent.Add("tier", str);
        AppsFlyer.trackRichEvent("Tier_reward_unlocked", analyticsEvent);
    }

    /// <summary>
    /// Sends "twinkle_read" with the event's string as the contact.
    /// </summary>
    void OnTwinkleClick(string str)
    {
        Dictionary<string, string> analyticsEvent = new Dictionary<string, string>();
        analyticsEvent.Add("contact", str);
        AppsFlyer.trackRichEvent("twinkle_read", analyticsEvent);
    }


    void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    #endregion

    /// <summary>
    /// Sends an event with an empty parameter dictionary; the settings-button handlers go through
    /// here.
    /// </summary>
    void TrackSimpleEvent(string eventName)
    {
        var analyticsEvent = new Dictionary<string, string> {};
        AppsFlyer.trackRichEvent(eventName, analyticsEvent);
    }

    //I don't actually use that one
    void OnCinematicStarted(bool param)
    {
        // Arms the flag that OnIntroFinished and OnOutroFinished check; the bool argument is
        // ignored.
        cinematicPlaying = true;
    }

    void OnGameIntroStarted(string from)
    {
    }

    void OnAnimaticFinished(TestAnimaticPlayer.AnimaticEventData data)
    {
        Dictionary<string, string> analyticsEvent = new Dictionary<string, string>();

        // Stays 0 when no LevelScheduler exists, so the event is still sent.
        int levelNumber = 0;
        if (Singleton<LevelScheduler>.Instance != null)
        {
            levelNumber = Singleton<LevelScheduler>.Instance.CurrentLevel.levelNumber;
        }

        analyticsEvent.Add(LEVEL_KEY, levelNumber.ToString());
        analyticsEvent.Add("name", data.Name);
        analyticsEvent.Add("skipped", data.Skipped.ToString());

        AppsFlyer.trackRichEvent("cinematic_finished", analyticsEvent);
    }

    void OnGameIntroFinished()
    {
    }

    void OnIntroFinished()
    {
        // A finish without a preceding start (cinematic, tutorial started or tutorial not started)
        // is not reported. Clearing the flag afterwards stops a second finish from reporting
        // again.
        if (!cinematicPlaying)
            return;

        //I actually don't use cinmeatic started value in OnCinematicStarted event
        OnStorySkippedOrCompleted(eSkippedOrCompleted.completed, CineDirectorController.eCinematicToPlay.intro);

        cinematicPlaying = false;

    }

    void OnOutroFinished()
    {
        if (!cinematicPlaying)
            return;
            
        // The cinematic kind is passed explicitly, so CineDirectorController is not consulted
        // here.
        OnStorySkippedOrCompleted(eSkippedOrCompleted.completed, CineDirectorController.eCinematicToPlay.outro);

        cinematicPlaying = false;

    }

    void OnStorySkipped()
    {
        // Skips are reported without checking cinematicPlaying, and the kind is left as none so it
        // is read from CineDirectorController.
        OnStorySkippedOrCompleted(eSkippedOrCompleted.skipped);

        cinematicPlaying = false;
    }

    void OnTutorialStarted()
    {
        cinematicPlaying = true;
    }

    void OnTutorialNotStarted()
    {
        // Also arms cinematicPlaying, like OnTutorialStarted, so a following intro or outro finish
        // is reported.
        cinematicPlaying = true;

    }

    void OnTutorialCompleted()
    {
        Dictionary<string, string> analyticsEvent = new Dictionary<string, string>();

        // Completion and skip share the "tutorial_finished" event and differ only in this flag;
        // the level is omitted when no LevelScheduler exists.
        analyticsEvent.Add("skipped", "false");

        if (Singleton<LevelScheduler>.Instance != null)
        {
            analyticsEvent.Add(LEVEL_KEY, Singleton<LevelScheduler>.Instance.CurrentLevel.levelNumber.ToString());
        }

        AppsFlyer.trackRichEvent(TUTORIAL_COMPLETED_KEY, analyticsEvent);

    }

    void OnTutorialSkipped()
    {
        Dictionary<string, string> analyticsEvent = new Dictionary<string, string>();

        analyticsEvent.Add("skipped", "true");

        if (Singleton<LevelScheduler>.Instance != null)
        {
            analyticsEvent.Add(LEVEL_KEY, Singleton<LevelScheduler>.Instance.CurrentLevel.levelNumber.ToString());
        }

        AppsFlyer.trackRichEvent(TUTORIAL_COMPLETED_KEY, analyticsEvent);
    }

    void OnStorySkippedOrCompleted(eSkippedOrCompleted skippedOrCompleted,
        CineDirectorController.eCinematicToPlay introOrOutro = CineDirectorController.eCinematicToPlay.none)
    {
        var level = Singleton<LevelScheduler>.Instance.CurrentLevel;

        // Story events are never sent for challenge levels.
        if (level.isChallenge)
            return;

        DebugLogger.Log("Appsflyer Manager : tracking story event");

        //get intro or outro
        if (introOrOutro == CineDirectorController.eCinematicToPlay.none)
        {
            introOrOutro = CineDirectorController.Instance.cinematicToPlay;
        }

        // Intro maps to "before" and outro to "after"; any other value gives null, which is stored
        // as the position.
        var befor_or_after = IntroOrOutroToBeforOrAfter(introOrOutro);

        // The skipped value comes from bool.ToString, so it reads "True" or "False", unlike the
        // lowercase literals in the tutorial events.
        var analyticsEvent = new Dictionary<string, string>
        {
            {LEVEL_KEY, level.levelNumber.ToString()},
            {"position", befor_or_after},
            {"story_step", "0"},// I realized too late that this is useless
            {"skipped", IsSkipped(skippedOrCompleted) + string.Empty},
            {EPISODE_KEY, GetCurrentEpisodeNumber()}
        };

        AppsFlyer.trackRichEvent(STORY_COMPLETED_KEY, analyticsEvent);
    }

    void OnStartOfShift(LevelComposition composition)
    {
        DebugLogger.Log("Appsflyer Manager : tracking level event");

        Dictionary<string, string> analyticsEvent = new Dictionary<string, string>();
        // The level number comes from the scheduler, but the type comes from the composition's
        // challengeLevel flag.
        var levelNum = Singleton<LevelScheduler>.Instance.CurrentLevel.levelNumber;
        var levelType = GetLevelType(composition);

        analyticsEvent.Add(LEVEL_KEY, levelNum.ToString());
        analyticsEvent.Add(LEVEL_TYPE_KEY, levelType);
        analyticsEvent.Add(EPISODE_KEY, GetCurrentEpisodeNumber());

        AppsFlyer.trackRichEvent("level_started", analyticsEvent);
    }

    void OnResultScreen(LevelBalancing currentLevel)
    {
        DebugLogger.Log("Appsflyer Manager : tracking level event");

        var levelNum = currentLevel.levelNumber;
        var levelType = GetLevelType(currentLevel);
        var rating = ScoreSystem.Instance.GetStarsReached();

        // Stars, score and objective flags are read from ScoreSystem when the result screen opens;
        // has_event is always "true".
        Dictionary<string, string> analyticsEvent = new Dictionary<string, string>
        {
            {EPISODE_KEY, GetCurrentEpisodeNumber()},
            {
                "event_achieved",
                ScoreSystem.Instance.HasCompletedObjective ? "true" : "false"
            },
            {"has_event", "true"},
            {LEVEL_KEY, levelNum.ToString()},
            {LEVEL_TYPE_KEY, levelType},
            {"mouse_found", ScoreSystem.Instance.HasFoundMouse ? "true" : "false"},
            {"score", ScoreSystem.Instance.GetScore().ToString()},
            {"stars_achieved", rating.ToString()}
        };

        AppsFlyer.trackRichEvent(LEVEL_PLAYED_KEY, analyticsEvent);
    }

    void OnUpgradeBought(string itemId)
    {
        Dictionary<string, string> analyticsEvent = new Dictionary<string, string>();

        analyticsEvent.Add("item_id", itemId);

        AppsFlyer.trackRichEvent("shop_item_bought", analyticsEvent);
    }

    void OnAchievement(Achievements.AchievementDefinition achievementDefinition)
    {
        Dictionary<string, string> analyticsEvent = new Dictionary<string, string>();

        // Both achievement events report the definition's trackingId: unlocking sends
        // "achievement_unlocked" and opening its page sends "achievement_read".
        analyticsEvent.Add("achievement_name", achievementDefinition.trackingId);

        AppsFlyer.trackRichEvent("achievement_unlocked", analyticsEvent);
    }

    void OnAchievementPageUnlocked(Achievements.AchievementDefinition achievementDefinition)
    {
        Dictionary<string, string> analyticsEvent = new Dictionary<string, string>();

        analyticsEvent.Add("achievement_name", achievementDefinition.trackingId);

        AppsFlyer.trackRichEvent("achievement_read", analyticsEvent);
    }

    /// <summary>
    /// Expects at least two entries, the old language first and the new one second.
    /// </summary>
    void OnLanguageChanged(string[] arr)
    {
        var analyticsEvent = new Dictionary<string, string>
        {
            {"from", arr[0]},
            {"to", arr[1]}
        };

        AppsFlyer.trackRichEvent("set_language", analyticsEvent);
    }

    void OnProfileSelected(int arg0)
    {
        var analyticsEvent = new Dictionary<string, string>();
        // The name comes from PlayerData.CurrentProfileName, not from the event argument.
        analyticsEvent.Add("player_name", ELRENOR.PlayerData.CurrentProfileName);

        AppsFlyer.trackRichEvent("player_name", analyticsEvent);
    }

    void OnHowToPlay()
    {
        TrackSimpleEvent("how_to_play");
    }

    void OnMoreGames()
    {
        TrackSimpleEvent("more_games_clicked");
    }

    void OnShareButtonPressed()
    {
        TrackSimpleEvent("native_share");
    }

    void OnMinigameFinished(MiniGameWindow minigameWindow)
    {
        // Hearts won and the minigame name come from the window's owning controller; difficulty
        // and timings come from the window itself.
        var controller = minigameWindow.GetOwner();

        var levelNumber = Singleton<LevelScheduler>.Instance.CurrentLevel.levelNumber;
        var levelType = GetLevelType(Singleton<LevelScheduler>.Instance.CurrentLevel);

        var analyticsEvent = new Dictionary<string, string>
        {
            {"difficulty", minigameWindow.GetPresetDifficulty().ToString()},
            {EPISODE_KEY, GetCurrentEpisodeNumber()},
            {LEVEL_KEY, levelNumber.ToString()},
            {"hearts_won", controller.FinalScore.ToString()},
            {LEVEL_TYPE_KEY, levelType},
            {"minigame_name", controller.name},
            {"time_left", minigameWindow.GetTimeLeft().ToString()},
            {"time_spent", minigameWindow.GetTimeSpent().ToString()}
        };

        AppsFlyer.trackRichEvent("minigame_played", analyticsEvent);
    }

    void OnPaywallShowed()
    {
        var dic = new Dictionary<string, string>();

        // Without a GameStart or a started location, an error is logged and nothing is sent.
        var startgame = AutoSingleton<GameStart>.Instance;
        if (!startgame)
        {
            Debug.LogError("No game start");
            return;
        }

        var location = startgame.GetStartedLocation();
        if (!location)
        {
            Debug.LogError("No current location");
            return;
        }

        var analyticsFieldName = location.name;
        if (location.isGameplayLocation)
        {
            // Gameplay locations append the level number, so location X at level 12 is reported as
            // "X_12".
            analyticsFieldName += "_" + Singleton<LevelScheduler>.Instance.CurrentLevel.levelNumber;
        }

        dic.Add("from", analyticsFieldName);
        DebugLogger.Log("Showed paywall from " + analyticsFieldName);
        AppsFlyer.trackRichEvent("paywall_show", dic);
    }

    void OnInAppPurchaseValidated(obrario.InAppPurchaseEvent inAppEvent)
    {
        var dic = new Dictionary<string, string>();

        // The af_ keys and the af_purchase event name are AppsFlyer's predefined purchase
        // parameters; quantity is always one.
        dic.Add("af_content_id", inAppEvent.productId);
        dic.Add("af_quantity", "1");
        dic.Add("af_currency", inAppEvent.currency);
        // Format "n0" rounds to a whole number with culture group separators, so 1234.6 becomes
        // "1,235" under an en-US culture.
        dic.Add("af_revenue", inAppEvent.price.ToString("n0"));

        dic.Add("af_content_type", "iap");
        dic.Add("af_validated", "true");

        AppsFlyer.trackRichEvent("af_purchase", dic);

    }

    /// <summary>
    /// Builds the parameters shared by the ad events from lastLevelForAd, falling back to episode
    /// -1, level -1 and type "unknown" when it is null.
    /// </summary>
    private Dictionary<string, string> BaseAdEventDictionary()
    {
        var dic = new Dictionary<string, string>();
        var levelNumber = lastLevelForAd != null ? lastLevelForAd.levelNumber : -1;
        var levelType = lastLevelForAd != null ? GetLevelType(lastLevelForAd) : "unknown";

        var episode = lastLevelForAd != null ? GetEpisodeNumber(levelNumber, lastLevelForAd.isChallenge) : -1;

        dic.Add(EPISODE_KEY, episode.ToString());
        dic.Add(LEVEL_KEY, levelNumber.ToString());
        dic.Add(LEVEL_TYPE_KEY, levelType);

        // "intro" is kept only when no CineDirectorController exists; otherwise intro gives
        // "before", outro gives "after", and anything else gives an empty string.
        var str = "intro";
        if (CineDirectorController.Instance != null)
            switch (CineDirectorController.Instance.cinematicToPlay)
            {
                case CineDirectorController.eCinematicToPlay.intro:
                    str = "before";
                    break;
                case CineDirectorController.eCinematicToPlay.outro:
                    str = "after";
                    break;
                default:
                    Debug.LogWarning("You are trying to track a Story Skipped event, but it's neither an intro or an outro");
                    str = string.Empty;
                    break;
            }

        dic.Add("position", str);

        return dic;
    }

    void OnAdStarted(LevelBalancing arg0)
    {
        // Kept for the watched or closed event that follows; this method does not clear it.
        lastLevelForAd = arg0;

        var dic = BaseAdEventDictionary();
        AppsFlyer.trackRichEvent("video_ad_started", dic);
    }

    void OnAdUnavailable(LevelBalancing arg0)
    {
        lastLevelForAd = arg0;

        var dic = BaseAdEventDictionary();
        AppsFlyer.trackRichEvent("video_ad_unavailable", dic);

        // Cleared right after sending, so a later ad event does not reuse this level unless a new
        // start stores one.
        lastLevelForAd = null;
    }

    /// <summary>
    /// A watched ad is reported under its own event name, "video_ad_watched".
    /// </summary>
    void OnAdWatched()
    {
        // Reads the level stored by OnAdStarted, then clears it after sending.
        var dic = BaseAdEventDictionary();
        AppsFlyer.trackRichEvent("video_ad_watched", dic);

        lastLevelForAd = null;
    }

    void OnAdSkipped()
    {
        var dic = BaseAdEventDictionary();
        // A skipped ad is reported as "video_ad_closed", and the stored level is then cleared.
        AppsFlyer.trackRichEvent("video_ad_closed", dic);

        lastLevelForAd = null;
    }

    /// <summary>
    /// Maps the challenge flag to "challenge" or "regular"; the overload below does the same for
    /// LevelBalancing.
    /// </summary>
    static string GetLevelType(LevelComposition composition)
    {
        return composition.challengeLevel ? LEVEL_CHALLENGE : LEVEL_REGULAR;
    }

    static string GetLevelType(LevelBalancing currentLevel)
    {
        return currentLevel.isChallenge ? LEVEL_CHALLENGE : LEVEL_REGULAR;
    }

    static bool IsSkipped(eSkippedOrCompleted value)
    {
        return value == eSkippedOrCompleted.skipped;
    }

    static string IntroOrOutroToBeforOrAfter(CineDirectorController.eCinematicToPlay value)
    {
        switch (value)
        {
            case CineDirectorController.eCinematicToPlay.intro:
                return "before";
            case CineDirectorController.eCinematicToPlay.outro:
                return "after";
            default:
                Debug.LogWarning("You are trying to track a Story Skipped event, but it's neither an intro or an outro");
                return null;
        }
    }

    private static string GetCurrentEpisodeNumber()
    {
        // Needs a LevelScheduler instance and returns the episode as a string, ready to use as a
        // parameter value.
        return GetEpisodeNumber(Singleton<LevelScheduler>.Instance.CurrentLevel.levelNumber, Singleton<LevelScheduler>.Instance.CurrentLevel.isChallenge).ToString();
    }

    private static int GetEpisodeNumber(int levelNumber, bool isChallenge)
    {
        // Challenge levels are grouped in fives and regular levels in tens: regular 10 gives
        // (9/10)+1 = 1, regular 11 gives 2, and challenge 6 gives (5/5)+1 = 2.
        return isChallenge ? ((levelNumber - 1) / 5) + 1 : ((levelNumber - 1) / 10) + 1;
    }

    static void LogDic(Dictionary<string, string> value)
    {
        var result = string.Empty;

        foreach (var pair in value)
        {
            result += pair.Key + "=" + pair.Value + "\n";
        }

        Debug.Log(result);
    }

}
