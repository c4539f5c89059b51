/*
 * Drives the in-level HUD window: score bar, level number, background per level type, mouse icon,
 * an optional SMC meter and a clock. levelReady configures and opens the window and turns the
 * clock on. Update then sets the clock from level progress until endOfShift, levelFinished or
 * levelLeft reset it, and levelLeft also closes the window. Cinematic events hide and show the HUD
 * through CanvasGroup alpha rather than closing it. Pauses from the button or from losing focus
 * all go through pauseClicked, which opens the pause menu.
 */
using DG.Tweening;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameBarUI : BaseWindow
{
    [Header("Score")]
    [SerializeField] private ScoreBar_UI scoreBar;

    [Header("Clock")]
    public Image clockImage;
    public Image clockPointer;

    [Tooltip("The percentage of the clock at which it should start blinking red.")]
    [Range(0, 1)] public float blinkingAtPercentage = .8f;
    public float blinkSpeed = 50f;
    public float blinkFactor = 10f;
    public Color blinkColor = Color.red;
    public Color normalColor = Color.green;

    [Space]
    public GameObject storyLevelBackground;
    public GameObject challengeLevelBackground;
    public GameObject mouse;
    
    [SerializeField] private TextMeshProUGUI levelText;

    [SerializeField] private Transform smcMeterHolder;

    [SerializeField] private GameObject smcMeterPrefab;
    [SerializeField] private GameObject currencyCounterPrefab;
    
    private GameObject smcMeter;
    private GameObject counter;

    /// <summary>
    /// Gates UpdateClock; it is true only between OnStartOfService and the next ResetClock.
    /// </summary>
    private bool updateClock;

    private void Awake()
    {
        updateClock = false;
    }
    
    private void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.scoreChanged     .AddListener(OnScoreChanged);
            events.levelReady       .AddListener(OnStartOfService);
            events.endOfShift        .AddListener(ResetClock);
            events.levelFinished   .AddListener(ResetClock);
            events.levelLeft       .AddListener(ResetClock);
            events.levelLeft       .AddListener(CloseGameUI);
            events.mouseFound       .AddListener(OnMouseFound);
            events.pauseClicked    .AddListener(PauseClick);

            events.introStarted            .AddListener(HideIfNotTutorial);
            events.introFinished           .AddListener(ShowUi);
            events.tutorialAfterTimelineStarted.AddListener(ShowUi);
            events.outroStarted            .AddListener(OnCinematicStarted);
            events.tellStoryFinished       .AddListener(ShowUi);
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        // Only losing focus pauses; regaining focus leaves the pause menu to the player.
        if (focus)
        {
            return;
        }

        ApplicationPause();
    }

    private void ApplicationPause()
    {
        // Raises pauseClicked, the same path as the pause button, only when nothing else already
        // owns the screen: not already paused, a scheduler exists, and no minigame, cinematic or
        // level end is under way.
        if (TimeManager.IsPaused)
            return;
        var levelScheduler = Singleton<LevelScheduler>.Instance;
        if (!levelScheduler)
            return;
        if (levelScheduler.IsInMinigame())
            return;
        if (levelScheduler.IsPlayingCinematic())
            return;
        if (levelScheduler.IsLevelEnd())
            return;

        GameEventSystem.Events.pauseClicked.Invoke();
    }

    private void PauseClick()
    {
        // Keeps a second pause menu from opening when pauseClicked fires while one is already
        // shown.
        if (PauseMenu.Menu == null)
        {
            PauseMenu.OnPauseClicked(true);
        }
    }

    private void ShowUi()
    {
        GetComponent<CanvasGroup>().alpha = 1;
    }

    private void HideIfNotTutorial(bool show)
    {
        var assets = FindObjectOfType<CinematicsHolder>();
        // Alpha 0 hides the HUD without closing it; it stays hidden until introFinished,
        // tutorialAfterTimelineStarted or tellStoryFinished call ShowUi. Throws if the scene has
        // no CinematicsHolder.
        if (!assets.introTutorial && !CineDirectorController.Instance.inGameCine)
        {
            GetComponent<CanvasGroup>().alpha = 0;
        }

        if (assets.TutorialAfterStoryAsset && !CineDirectorController.Instance.inGameCine)
        {
            GetComponent<CanvasGroup>().alpha = 0;
        }
    }

    private void OnCinematicStarted(bool inGame)
    {
        // In-game cinematics keep the HUD visible; other cinematics fade it out through alpha.
        if (inGame)
            return;

        GetComponent<CanvasGroup>().alpha = 0;
    }

    private void CloseGameUI()
    {
        Close();
    }


    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void Update()
    {
        UpdateClock();
    }

    protected void UpdateClock()
    {
        if (!updateClock || !clockPointer)
            return;

        if (Singleton<LevelScheduler>.Instance == null)
        {
            return;
        }

        var levelPercent = Singleton<LevelScheduler>.Instance.GetLevelProgressPercentage();

        // Progress 0.25 turns the pointer -90 degrees about z and fills a quarter of the clock
        // image.
        clockPointer.transform.localRotation = Quaternion.Euler(0, 0, levelPercent * -360);
        clockImage.fillAmount = levelPercent;

        if (levelPercent >= blinkingAtPercentage)
        {
            // With threshold 0.8 and progress 0.9: factor 0.5, time 0.5 * 50 * (0.1 * 10) = 25,
            // colour weight |sin 25|. Both terms grow with progress, so the red pulse quickens
            // toward the end, and |sin| keeps the Lerp weight between 0 and 1.
            float factor         = (levelPercent - blinkingAtPercentage) / (1 - blinkingAtPercentage);
           
            float time    = factor * blinkSpeed * ((levelPercent - blinkingAtPercentage) * blinkFactor);
            
            clockImage.color = Color.Lerp(normalColor, blinkColor, Mathf.Abs(Mathf.Sin(time)));
        }
    }

    protected void ResetClock()
    {
        // Unlike UpdateClock, this doesn't check clockPointer or clockImage, so both must be
        // assigned.
        updateClock = false;
        clockPointer.transform.localRotation = Quaternion.identity;
        clockImage.color = normalColor;
    }

    private void OnStartOfService(LevelComposition levelCompo)
    {
        // Intro levels leave the clock off and the window unopened.
        if (levelCompo.balancing.isGameIntro) //not the best way but works for now.
        {
            return;
        }

        updateClock = true;

        // Challenge levels show their own background and never the mouse icon; story levels show
        // the icon unless hasMouse is false below.
        if (levelCompo.balancing.isChallenge)
        {
            storyLevelBackground.SetActive(false);
            challengeLevelBackground.SetActive(true);

            mouse.SetActive(false);
        }
        else
        {
            storyLevelBackground.SetActive(true);
            challengeLevelBackground.SetActive(false);

            mouse.SetActive(true);
        }
        // Backgrounds and the mouse icon are set for each level, so no state carries over.
        if (!levelCompo.balancing.hasMouse)
        {
            mouse.SetActive(false);
        }

        // The clock reads progress from the LevelScheduler, so the level must exist before this
        // window configures itself.
        if (!Singleton<LevelScheduler>.Instance)
        {
            throw new System.Exception("GameBarUI created before level creation");
        }

        scoreBar.InitWithBalancing(levelCompo.balancing);

        // When a level doesn't ask for the meter, any meter from an earlier level is left in
        // place.
        if (levelCompo.balancing.uiVisibility.smcMeter)
        {
            // A new meter is added each level and the previous one is destroyed.
            if (smcMeter)
            {
                Destroy(smcMeter);
            }
            smcMeter = Instantiate(smcMeterPrefab, smcMeterHolder);
            smcMeter.transform.localPosition = Vector3.zero;
        }

        if (levelCompo.balancing.uiVisibility.counter)
        {
        }

        levelText.text = levelCompo.balancing.levelNumber.ToString();

        if (clockPointer && clockImage)
        {
            clockPointer.transform.localRotation = Quaternion.identity;
        }

        Open();
    }

    protected void OnScoreChanged(int score)
    {
        scoreBar.AnimateForScore(score);
    }

    public void OnPauseButtonPressed()
    {
        // At level end the pause button acts as continue. It closes the result popup, then goes to
        // endOfShiftContinuePressed if any star was reached, otherwise straight to outroFinished.
        if (Singleton<LevelScheduler>.Instance.IsLevelEnd())
        {
            Singleton<LevelScheduler>.Instance.GetResultPopup().Close();

            if (AutoSingleton<ScoreSystem>.Instance.GetStarsReached() > 0)
            {
                GameEventSystem.Events.endOfShiftContinuePressed.Invoke();
            }
            else
            {
                GameEventSystem.Events.outroFinished.Invoke();
            }

            return;
        }

        if (Singleton<LevelScheduler>.Instance.IsInMinigame())
        {
            return;
        }

        GameEventSystem.Events.pauseClicked   .Invoke();
    }

    private void OnMouseFound(FindTheMouseGame arg0)
    {
        scoreBar.AnimateMouseFound();
    }

    public RectTransform GetScoreFillRectangle()
    {
        return scoreBar.FillRectTransform;
    }
}
