/*
 * Holds the game's tuning values as one ScriptableObject singleton asset: durations in
 * milliseconds, scores, colours, sound effects, mixer groups, music and prefabs that other systems
 * read. Most members are plain inspector fields. The methods turn a combo count into an array
 * index with the same pattern: reject counts below the start value, subtract that start, and clamp
 * to the last entry so long combos reuse the final step. The gesture lookup instead scans the
 * singleton's gesture list.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Timeline;


[ScriptableSingletonFolder("Parameters")]
public class GameParameters : ScriptableObjectSingleton<GameParameters>
{
    [Header("Misc")]
    public List<TimelineAsset> LocalizationExtraTimelines;
    public Product lobbyKeyProduct;
    public LayerMask layersToProject;
    public TimedAnimation defaultWork;
    public List<string> LoadingScreenDescriptions;
    public string LoadingScreenLocalKey;
    public LevelBalancing BalancingToStartWithShop;
    public LevelBalancing MouseTutorLevel;
    public AnimationPropsSettings PhoneProp;


    [Header("Global Balancing")]
    public int timeForQuickAssign = 10000;
    public int HeartsForTutorialPopup = 3;

    [Header("Scoring")]
    [Tooltip("Number of points rewarded for a quick assign.")]
    public int quickAssignPoints = 10;

    [Tooltip("Number of points rewarded per heart when a Customer is checking out.")]
    public int heartPoints = 10;
    // minium duration for checking out one heart
    public int oneHeartCheckoutDuration = 350;
    // the checkout combo starts at the second custer
    public int checkoutComboStartsOnClient = 2;

    /// <summary>
    /// The three checkout combo arrays share one index, so entry i of the text, sound and score
    /// arrays describes the same combo step. Each array needs at least one entry, and
    /// checkoutComboSFX needs at least as many entries as checkoutComboText, because that index is
    /// clamped only against the text array.
    /// </summary>
    [Space(6)]
    [SerializeField]
    private string[] checkoutComboText;
    [SerializeField]
    private SFX[] checkoutComboSFX;
    [SerializeField]
    private int[] checkoutComboScore;
    /// <summary>
    /// Both service chain arrays are indexed from a chain of one, so entry 0 belongs to combo 1.
    /// Longer chains reuse the last entry.
    /// </summary>
    [Space(6)]
    [SerializeField]
    private string[] serviceChainComboText;
    [SerializeField]
    private int[] serviceChainComboScore;

    [Space(6)]
    [Tooltip("Amount of money given to the player for each star he reaches when playing a level.")]
    public int moneyForEachStarReached = 100;

    [Header("Cinematics")]
    [Tooltip("Ms per character in the balloon")]
    public int mouthMoveSpeedRatio = 50;
    public int trayItemUImoveDownDuration = 200;
    public int trayItemUIremoveDuration = 300;
    public int CleanTableDelay;
    public int ScorePerCleanStation;

    [Tooltip("Number of blinks when an error occurs")]
    public int numberOfBlinks = 3;
    [Tooltip("Duration of one error blink (in milliseconds)")]
    public int oneBlinkDuration = 500;

    [Header("Character")]
    public CharacterParameters DefaultCharacterParameters;
    public RuntimeAnimatorController cineCharacterAnimatorController;
    
    [Header("GUI")]
    [SerializeField]
    private Sprite[] stockSprite;
    /// <summary>
    /// Out-of-range stock counts are clamped to the ends of the array. With 4 sprites, stock -2
    /// gives sprite 0 and stock 9 gives sprite 3.
    /// </summary>
    public Sprite spriteForStock (int stock) { return stockSprite[Mathf.Clamp(stock, 0, stockSprite.Length - 1)]; }
    public Color trayItemUIPreviewColor;
    public List<TrayInfo> TrayInfo;
    /// <summary>
    /// Below checkoutComboStartsOnClient this returns an empty string and plays nothing. With a
    /// start of 2 and 3 texts, combo 2 maps to index 0 and combo 6 maps to Clamp(4, 0, 2) = 2.
    /// Every accepted call also plays that step's sound, so calling it only to read the text still
    /// makes noise.
    /// </summary>
    public string TextForCheckoutCombo(int comboValue)
    {
        if (comboValue < checkoutComboStartsOnClient)
        {
            return string.Empty;
        }
        
        var index = Mathf.Clamp(comboValue - checkoutComboStartsOnClient, 0, checkoutComboText.Length - 1);
        var text = checkoutComboText[index];
        // The combo sound is routed through the customer mixer group, not a dedicated combo group.
        SFXSingletonPlayer.StaticPlay(checkoutComboSFX[index], customerAMG);
        return Localization.Localize(text);
    }
    /// <summary>
    /// Uses the same index arithmetic as TextForCheckoutCombo, so a combo's text, sound and score
    /// stay paired. Counts below the start value score 0.
    /// </summary>
    public int ScoreForCheckoutCombo(int comboValue)
    {
        if (comboValue < checkoutComboStartsOnClient)
        {
            return 0;
        }
        
        return checkoutComboScore[Mathf.Clamp(comboValue - checkoutComboStartsOnClient, 0, checkoutComboScore.Length - 1)];
    }
    /// <summary>
    /// Unlike the checkout combo text, this plays no sound. Combo 0 or a negative value yields an
    /// empty string.
    /// </summary>
    public string TextForServiceChaiCombo(int comboValue)
    {
        if (comboValue < 1)
        {
            return string.Empty;
        }

        var index = Mathf.Clamp(comboValue - 1, 0, serviceChainComboText.Length - 1);
        var text = serviceChainComboText[index];
        return Localization.Localize(text);
    }
    /// <summary>
    /// Combo 3 with 2 scores maps to Clamp(2, 0, 1) = 1, the last score. Counts below 1 score 0.
    /// </summary>
    public int ScoreForServiceChainCombo(int comboValue)
    {
        if (comboValue < 1)
        {
            return 0;
        }
        
        return serviceChainComboScore[Mathf.Clamp(comboValue - 1, 0, serviceChainComboScore.Length - 1)];
    }

    /// <summary>
    /// Scans the singleton's prefabsForGestureTypes rather than this instance's, and the first
    /// matching entry wins. Requesting a gesture type with no entry throws, so every type the game
    /// asks for needs an entry in the asset.
    /// </summary>
    public BaseGesture GetPrefabForGesture(GestureType paramGestureType)
    {
        foreach (var gesturePrefab in Instance.prefabsForGestureTypes)
        {
            if (gesturePrefab.type == paramGestureType)
            {
                return gesturePrefab.prefabForType;
            }
        }

        throw new Exception("No prefab for gesture type found " + paramGestureType);
    }


    public int OverrideTraySize;
    public List<LevelBalancing> LevelsWithMasks;
    public Color productButtonNotAvailableColor;

    [Header("Inventory")]

    public int lootToTrayTravelDuration = 1000;
    public int lootToCocktailTravelDuration = 600;

    [Header("Service Balloon")]
    public Color defaultFillColor;
    public Color miniGameFillColor;
    public Color simpleGameFillColor;

    [Header("Highlight")]
    [Range(0f, 1f)]
    public float materialHighlightEmission = 0.5f;
    [Tooltip("in milliseconds")]
    public int materialHighlightFadeSpeed = 100;
    [Tooltip("in milliseconds")]
    public int materialHighlightOneBlinkDuration = 500;
    [Space(6f)]
    public Color errorBlinkColor;
    [Tooltip("Number of blinks when an error occurs")]
    public int materialErrorNumberOfBlinks = 3;
    [Tooltip("Duration of one error blink (in milliseconds)")]
    public int materialErrorOneBlinkDuration = 500;
    public Color materialErrorBlinkColor;

    [Space(6f)]
    public Vector3 itemButtonScaleOnPressed = new Vector3(0.9f, 0.9f, 0.9f);
    [Tooltip("Number of blinks when an error occurs")]
    public int materialFlickNumberOfBlinks = 2;
    [Tooltip("Duration of one error blink (in milliseconds)")]
    public int materialFlickBlinkDuration = 500;
    public Color materialFlickColor;
    public GameObject CustomerTweetProp;
    [Space(6f)]
    public AudioMixerGroup timelineSFXAMG;

    [Header("Hints")]
    [Tooltip("in milliseconds")]
    public int restockHintAppearanceDelay = 4000;
    [Tooltip("in milliseconds")]
    public int stationAskedHintAppearanceDelay = 4000;
    [Tooltip("in milliseconds")]
    public int productAskedHintAppearanceDelay = 4000;
    [Tooltip("in milliseconds")]
    public int BarProductDeleteTime = 3000;

    [Header("Hearts FX")]
    [Tooltip("Time it takes for a heart FX to reach its destination (in milliseconds)")]
    public int heartFXTravelDuration = 500;
    [SerializeField]
    public int heartBlinkTimeDuration = 2500;
    [SerializeField]
    public int heartBlinkFlashDuration = 150;
    [SerializeField]
    public int heartCountWhenMouseFound = 5;
    [SerializeField]
    public int challengeScoreSpeed = 5000;
    [SerializeField]
    public float challengeScoreFactor = 1f;

    [Header("Animation")]
    [SerializeField]
    public List<string> customerWaitAnimationTriggers;
    [SerializeField]
    public int delayBeforeEndOfShiftPopup;

    public GameObject GreenCheckmarkPrefab;
    public GameObject RedRemovingMarkPrefab;

    [Header("Mood & Score")]
    public int maxMoodGainForBasicService = 2;
    public int maxMoodGainForSimpleGame = 3;
    public int maxMoodGainForMiniGame = 4;
    public int maxMoodGainForSelfTreatment = 1;
    public int scoreForFindingMouse = 50;
    [Space(6)]
    [Range(0f, 1f)]
    public float angryMoodThreshold = 0.4f;
    [Range(0f, 1f)]
    public float happyMoodThreshold = 0.6f;

    [Header("MiniGames")]
    [SerializeField]
    public MiniGameTopBar_UI minigameTopbar;
    [Space(6)]
    public Luggage[] luggages;
    private static List<Luggage> littleSuitcases;
    private static List<Luggage> bigSuitcases;


    [Header("Simple Games")]
    [SerializeField]
    public GesturePrefab[] prefabsForGestureTypes;

    [Header("Objectives")]

    [SerializeField]
    public WorkGauge workGauge;

    [Header("SFX")]
    public AudioMixerGroup objectiveAMG;
    public SFX objectiveCompletedSFX;
    public SFX objectiveFailedSFX;
    public SFX objectiveProgressSFX;
    public SFX tutorialBalloonCloseSFX;
    [Space(6)]
    public AudioMixerGroup scoreAMG;
    public SFX firstStarReachedSFX;
    public SFX secondStarReachedSFX;
    public SFX thirdStarReachedSFX;
    public SFX heartFliesToGUISFX;
    [Space(6)]
    public AudioMixerGroup resultScreenAMG;
    public SFX result1StarReached;
    public SFX result2StarReached;
    public SFX result3StarReached;
    public SFX resultObjectiveReached;
    [Space(6)]
    public AudioMixerGroup compoundAMG;
    public SFX compoundPopsSFX;
    public SFX compoundMergeSFX;
    [Space(6)]
    public AudioMixerGroup trayAMG;
    public SFX itemArrivedOnTraySFX;
    public SFX removeItemFromTraySFX;
    public SFX trayFullSFX;
    [Space(6)]
    public AudioMixerGroup miniGameAMG;
    public SFX miniGameCompletedSFX;
    public SFX miniGameFailedSFX;
    public SFX miniGameCorrectSFX;
    public SFX miniGameIncorrectSFX;
    public SFX mousePopsSFX;
    public SFX mouseCatchedSFX;
    public SFX simpleGamePopsSFX;
    public SFX simpleGameCompletedSFX;
    public SFX OfficeSafeMoveSFX;
    public SFX OfficeSafePadKeySFX;
    public SFX OfficeSafePulsingLightYellowSFX;
    public SFX OfficeSafePulsingLightRedSFX;
    public SFX MinigameSignatureSFX;
    public SFX MinigameCheckmarkSFX;
    public SFX OfficeNextPaperSFX;
    public SFX LimeCutSFX;
    public SFX ChampagnePourSFX;
    public SFX ChampagneOverflowSFX;
    public SFX MinigameLoosingHeartSFX;
    public SFX TwinkleMessageArrived;
    public SFX TwinkleMessageSent;
    public SFX PickupLuggageSFX;
    [Space(6)]
    public AudioMixerGroup customerAMG;
    public SFX customerBalloonPopUpSFX;
    public SFX customerBecomesGoldenSFX;
    public SFX customerMoodIncreasedSFX;
    public SFX customerMoodDecreasedSFX;
    public SFX customerSpawnSFX;
    public SFX ObjectiveBalloonAppearSFX;
    public SFX SmcScoreGainedSFX;
    public SFX LuggageDropSFX;
    public SFX BonusSoundSFX;
    public SFX HeroWorkSFX;
    [Space(6)]
    public AudioMixerGroup stationAMG;
    public SFX sendStationErrorSFX;
    public SFX FrogEatingSFX;
    public SFX BellReadySFX;
    public SFX BellClickSFX;
    public SFX RestockSFX;
    public SFX CleanTableSFX;
    public SFX BarClickPreparedCocktailSFX;
    public SFX BarDiscardGlassSFX;
    public SFX BarMixCocktailsSFX;
    [Space(6)] public AnimationCurve SoundSliverCurve;
    public AudioMixerGroup worldMapAMG;
    public SFX sliderMusicDragSFX;
    public SFX sliderSoundDragSFX;
    public SFX mapFirstStarSFX;
    public SFX mapSecondStarSFX;
    public SFX mapThirdSFX;
    public SFX NodeUnlockedSFX;
    public SFX BlockedNodeClickSFX;
    public SFX ApplicationOpenedSFX;
    public SFX ApplicationCloseedSFX;
    public SFX CommonLockedClickSFX;
    [Space(6)]
    public AudioMixerGroup worldMapAmbienceAMG;
    public SFX HomescreenAmbienceSFX;
    [Space(6)]
    public SFX noStockSFX;
    public SFX flyingProductSFX;
    [Space(6)]
    public SFX genericButtonClickedSFX;
    [Space(6)]
    public SFX shopPurchaseSFX;
    [Space(6)]
    public SFX tierLevelReachedSFX;
    public SFX  tutorialBalloonClick;
    
    [Header("Music")]
    public Music endOfServiceMusic;
    public Music enteringShopMusic;
    public Music dayEndSuccessMusic;
    public Music dayEndFailedMusic;
    public string paywallNetworkErrorTitle;
    public string paywallNetworkErrorMessage;
    [Header("Phone Apps")]   
    public int phoneAppOpeningAnimationTime = 500;
}
