/*
 * Turns game events into on-screen feedback: floating text, hearts that fly to the score bar or to
 * customers, pooled particles, work and decay clocks, star announcements and some music changes.
 * OnEnable subscribes the handlers to GameEventSystem and builds the particle and heart pools. Any
 * method that spawns from a pool therefore depends on OnEnable having run first. Moving hearts are
 * handed to MoveTransformWithCMR, and the callbacks they pass fire a score event or an action when
 * the heart arrives. Two pieces of state are shared across calls: previousScore, which
 * OnScoreChanged uses to detect star thresholds being crossed, and VFXEnabled, which is set from
 * the quality level and gates heart trails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using ELRENOR;

public class VFXManager : Singleton<VFXManager> {

    /// <summary>
    /// Text prefabs are instantiated fresh for every message rather than pooled, and each instance
    /// gets its own canvas from PlaneProjHelper.AddTextVFXCanvas.
    /// </summary>
    [Header("Texts")]
    [SerializeField] private GenericTextFeedbackUI genericTextVFXPrefab;
    [SerializeField] private TextWithScoreFeedbackUI checkoutComboVFXPrefab;
    [SerializeField] private TextWithScoreFeedbackUI serviceChainComboVFXPrefab;
    [SerializeField] private TextWithScoreFeedbackUI objectiveAdvanceVFXPrefab;
    [SerializeField] private VFXMessageFeedbackUI messageFeedbackVFXPrefab;
    [SerializeField] private VFXSimpleText simpleTextVFXPrefab;

    /// <summary>
    /// Indexed by star - 1 in OnStarReached, and only when that index is greater than 0, so entry 0
    /// is never read and a first star plays no particles.
    /// </summary>
    [SerializeField] private int[] particlesCountForStars;

    [Header("Hearts")]
    [SerializeField] private SpinningHeart_UI spinningHeartFeedback;
    /// <summary>
    /// Template for smcParticlesPool, spawned by PopSmcParticle; it is cast to SpinningHeart_UI
    /// there, so it has to carry that component.
    /// </summary>
    [SerializeField] private SpinningHeart_UI SmcParticle;
    [SerializeField] private InWorldHeartVFX inWorldHeartVFX;
    /// <summary>
    /// Parent for the click, minigame, confetti and SMC pools and for hearts flying to the score;
    /// heartsVFXCanvas is the parent for mood, in-world and customer-bound hearts.
    /// </summary>
    [SerializeField] private RectTransform overlayVFXCanvas;
    public RectTransform heartsVFXCanvas;
    [SerializeField] private AutoDespawnPoolableMono moodDropVFX;
    [SerializeField] private InWorldHeartVFX moodDropParticles;

    /// <summary>
    /// All pools stay null until OnEnable creates them.
    /// </summary>
    private AutoDespawnPool clickParticlesPool;
    private AutoDespawnPool minigameClickParticlesPool;
    private AutoDespawnPool minigameSuccessParticlesPool;
    private AutoDespawnPool confettiParticlesPool;
    private AutoDespawnPool confettiRainParticlesPool;

    [Header("Clicks")]
    [SerializeField] private ParticleVFX clickVFX;
    [SerializeField] private ParticleVFX minigameClickVFX;
    [SerializeField] private ParticleVFX minigameSuccessVFX;
    [SerializeField] private ParticleVFX confettiVFX;
    [SerializeField] private GameObject photoVFX;
    [SerializeField] private ParticleVFX confettiRainVFX;
    [SerializeField] private GameObject upgradedVFX;
    [SerializeField] private Transform vfxPoolStart;

    [Header("Work")]
    [SerializeField] private WorkClock_UI workClock;
    [SerializeField] private DecayClock_UI decayClock;

    [Header("Feedback icon sprites")]
    [SerializeField] private Sprite startOfServiceIcon;
    [SerializeField] private Sprite endOfServiceIcon;
    [SerializeField] private Sprite starIcon;
    [SerializeField] private Sprite diamondIcon;

    [SerializeField, Space(6)] private Transform messageFeedbackVFXAnchor;
    /// <summary>
    /// Compared with a strict greater-than in OnCustomerWorkStarted, so with the default of 500 an
    /// animation lasting exactly 500 gets no clock.
    /// </summary>
    [SerializeField] private int minimumTimeForClock = 500;

    AutoDespawnPool spinningHeartsPool;
    AutoDespawnPool smcParticlesPool;
    AutoDespawnPool inWorldHeartVFXPool;
    AutoDespawnPool moodDropPool;
    AutoDespawnPool moodDropParticlesPool;
    AutoDespawnPool photoPool;

    /// <summary>
    /// Backing field for hero, filled on first read.
    /// </summary>
    Hero _hero;

    /// <summary>
    /// Looks up Hero.Instance the first time it is read and reuses the stored reference while the
    /// field holds one.
    /// </summary>
    private Hero hero
    {
        get
        {
            return _hero ?? (_hero = Hero.Instance);
        }
    }

    private ScoreBar_UI _scoreBar;
    /// <summary>
    /// Unity's bool conversion on the field makes this search the scene again whenever the cached
    /// bar is missing or destroyed; it returns null if no ScoreBar_UI exists.
    /// </summary>
    public ScoreBar_UI ScoreBar
    {
        get
        {
            if (!_scoreBar)
            {
                _scoreBar = FindObjectOfType<ScoreBar_UI>();
            }

            return _scoreBar;
        }
    }

    private ScreenRatio _screenRatio;

    /// <summary>
    /// Found through FindObjectOfType on first access and cached from then on.
    /// </summary>
    public ScreenRatio screenRatio
    {
        get
        {
            if (_screenRatio == null)
            {
                _screenRatio = FindObjectOfType<ScreenRatio>();
            }

            return _screenRatio;
        }
    }

    /// <summary>
    /// Set to false only when OnQualitySet receives Low. Here it only affects the two PopHeart
    /// overloads, which hide trails; PopHeartScore and PopSmcParticle do not read it.
    /// </summary>
    bool VFXEnabled = true;



    /// <summary>
    /// The listeners are added inside a context tied to this component, and OnDisable removes them
    /// with UnregisterFromAllEvents(this). New pools are created on every enable, replacing any
    /// earlier ones. Service and station balloon clicks both go to OnBalloonClicked.
    /// </summary>
    void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.quickAction.AddListener(OnQuickAction);
            events.trashCleanBonus.AddListener(OnTrashCleaned);
            events.quickService.AddListener(OnQuickService);
            events.quickAssign.AddListener(OnQuickAssign);
            events.customerHeartCheckedout.AddListener(PopCheckoutHeartToScore);
            events.SmcParticleSpawn.AddListener(PopSmcParticle);
            events.ConfettiParticleSpawn.AddListener(PopConfettiParticles);
            events.ConfettiRainParticleSpawn.AddListener(PopConfettiRainParticles);
            events.checkoutComboEvent.AddListener(OnCheckoutCombo);
            events.serviceChainCombo.AddListener(OnServiceChainCombo);
            events.moodIncreased.AddListener(OnMoodIncreased);
            events.scoreChanged.AddListener(OnScoreChanged);
            events.endOfShift.AddListener(OnEndOfService);
            events.startOfShift.AddListener(OnStartOfService);
            events.startOfShop.AddListener(OnStartOfShop);
            events.customerStartedWork.AddListener(OnCustomerWorkStarted);
            events.miniGameStarted.AddListener(OnMinigameStarted);
            events.mouseFound.AddListener(OnMouseFound);
            events.moleFound.AddListener(OnMoleFound);
            events.moodDecreased.AddListener(OnMoodDrop);
            events.gameButtonClicked.AddListener(OnGameButtonClicked);
            events.serviceBalloonClicked.AddListener(OnBalloonClicked);
            events.stationBalloonClicked.AddListener(OnBalloonClicked);
            events.selfCookingStarted.AddListener(OnSelfCookingStarted);
            events.objectiveProgress.AddListener(OnObjectiveProgress);
            events.objectiveEnded.AddListener(OnObjectiveEnded);
            events.showFeedbackMessage.AddListener(ShowSimpleText);
            events.miniGameProgress.AddListener(OnMinigameProgress);
            events.miniGameButtonClick.AddListener(OnMinigameButtonClick);
            events.miniGameSuccess.AddListener(OnMinigameSuccess);
            events.phoneMiniGameSuccess.AddListener(OnPhoneMinigameSuccess);
            events.vfx.AddListener(CreateParticlesOnTransform);
            events.OnTierLevelReached.AddListener(OnTierLevelReached);
            events.OnQualitySet.AddListener(OnQualitySet);
        }

        // The first argument is the initial pool size. For example, 10 click particles are
        // prepared up front.
        clickParticlesPool = new AutoDespawnPool();
        clickParticlesPool.InitWithSize(10, clickVFX, overlayVFXCanvas);

        minigameClickParticlesPool = new AutoDespawnPool();
        minigameClickParticlesPool.InitWithSize(3, minigameClickVFX, overlayVFXCanvas);

        minigameSuccessParticlesPool = new AutoDespawnPool();
        minigameSuccessParticlesPool.InitWithSize(1, minigameSuccessVFX, overlayVFXCanvas);

        confettiParticlesPool = new AutoDespawnPool();
        confettiParticlesPool.InitWithSize(2, confettiVFX, overlayVFXCanvas);

        confettiRainParticlesPool = new AutoDespawnPool();
        confettiRainParticlesPool.InitWithSize(2, confettiRainVFX, overlayVFXCanvas);

        // The mood-drop, in-world heart and spinning heart pools live on heartsVFXCanvas; the SMC
        // pool below goes back to the overlay canvas.
        moodDropPool = new AutoDespawnPool();
        moodDropPool.InitWithSize(3, moodDropVFX, heartsVFXCanvas);

        moodDropParticlesPool = new AutoDespawnPool();
        moodDropParticlesPool.InitWithSize(3, moodDropParticles, heartsVFXCanvas);

        inWorldHeartVFXPool = new AutoDespawnPool();
        inWorldHeartVFXPool.InitWithSize(5, inWorldHeartVFX, heartsVFXCanvas);

        spinningHeartsPool = new AutoDespawnPool();
        spinningHeartsPool.InitWithSize(10, spinningHeartFeedback, heartsVFXCanvas);

        smcParticlesPool = new AutoDespawnPool();
        smcParticlesPool.InitWithSize(10, SmcParticle, overlayVFXCanvas);
    }

    /// <summary>
    /// Every frame, pressing C pops confetti at the origin; no other condition applies.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            PopConfettiParticles();
        }
    }

    /// <summary>
    /// Any quality other than Low turns trails back on.
    /// </summary>
    void OnQualitySet(PerformanceManager.Quality quality)
    {
        VFXEnabled = !(quality == PerformanceManager.Quality.Low);
    }

    /// <summary>
    /// Uses the scored text prefab when scoreForObjective is positive; zero or a negative value
    /// falls back to plain text at the same position.
    /// </summary>
    private void ShowEndMessage(BaseObjective objective)
    {
        string text = Localization.Localize("event_success");
        if (objective.scoreForObjective > 0)
        {
            CreateScoreTextVFX(text, objective.scoreForObjective, objective.MessagePosition, objectiveAdvanceVFXPrefab);
        }
        else
        {
            CreateGenericTextVFX(text, objective.MessagePosition);
        }
    }

    /// <summary>
    /// The heart part runs even when the localized text is empty. The delay between hearts is
    /// oneHeartCheckoutDuration / 1000, so a value of 250 spaces the hearts 0.25 s apart.
    /// </summary>
    void OnObjectiveProgress(BaseObjective objective)
    {
        string text = string.Empty;
        text = Localization.Localize("event_wellDone");
        if (!string.IsNullOrEmpty(text))
        {
            Vector3 feedbackPosition = objective.MessagePosition;
            if (objective.scoreForProgress > 0)
            {
                CreateScoreTextVFX(text, objective.scoreForProgress, feedbackPosition, objectiveAdvanceVFXPrefab);
            }
            else
            {
                CreateGenericTextVFX(text, feedbackPosition);
            }
        }

        if (objective.heartForProgress > 0)
        {
            float heartPopDelay = ScriptableObjectSingleton<GameParameters>.Instance.oneHeartCheckoutDuration / 1000.0f;
            StartCoroutine(ShowHeartsAtPos(objective.MessagePosition, objective.heartForProgress, heartPopDelay));
        }
    }

    /// <summary>
    /// Only successful objectives show anything. The localized "event_allDone" only decides whether
    /// a message appears; ShowEndMessage localizes its own key for the text itself.
    /// </summary>
    void OnObjectiveEnded(BaseObjective objective)
    {
        if (objective.IsSuccessfull)
        {
            string text = Localization.Localize("event_allDone");
            if (!string.IsNullOrEmpty(text))
            {
                if (objective.showEndMessageDelay > 0)
                {
                    StartCoroutine(DelayedShowEndMessage(objective));
                }
                else
                {
                    ShowEndMessage(objective);
                }
            }
        }
    }

    /// <summary>
    /// Waits through WaitForDurationInLevel for showEndMessageDelay before showing the message.
    /// </summary>
    IEnumerator DelayedShowEndMessage(BaseObjective objective)
    {
        yield return new WaitForDurationInLevel(objective.showEndMessageDelay);
        ShowEndMessage(objective);
    }

    /// <summary>
    /// Score text for a found mouse, followed by the configured number of hearts.
    /// </summary>
    void OnMouseFound(FindTheMouseGame mouse)
    {
        Vector3 feedbackPosition = mouse.transform.position;
        string text = Localization.Localize(mouse.MessageMouseFound);
        TextWithScoreFeedbackUI feedback = CreateScoreTextVFX(text, ScriptableObjectSingleton<GameParameters>.Instance.scoreForFindingMouse, feedbackPosition, objectiveAdvanceVFXPrefab);
        // When the mouse has a nest, the text's local position is reset to the canvas origin and
        // its horizontal pivot comes from the nest, which sets which side of the point the text
        // hangs on. The vertical pivot stays centred.
        if (mouse.CurrentNest != null)
        {
            RectTransform feedbackRectTransform = feedback.GetComponent<RectTransform>();
            feedbackRectTransform.pivot = new Vector2(mouse.CurrentNest.TextFeedbackXPivot, 0.5f);
            feedbackRectTransform.localPosition = Vector2.zero;
        }

        PopHeartsFromPos(feedbackPosition);
    }

    /// <summary>
    /// Uses a fixed English text and the same score as finding the mouse.
    /// </summary>
    void OnMoleFound(Transform mole)
    {
        Vector3 feedbackPosition = mole.position;
        CreateScoreTextVFX("You've found Carl!!!", ScriptableObjectSingleton<GameParameters>.Instance.scoreForFindingMouse, feedbackPosition, objectiveAdvanceVFXPrefab);
        PopHeartsFromPos(mole.position);
    }

    /// <summary>
    /// The heart count and spacing come from GameParameters, using the same millisecond-to-second
    /// division as OnObjectiveProgress.
    /// </summary>
    void PopHeartsFromPos(Vector3 pos)
    {
        GameParameters parameters = ScriptableObjectSingleton<GameParameters>.Instance;
        int heartCount = parameters.heartCountWhenMouseFound;
        float heartPopDelay = parameters.oneHeartCheckoutDuration / 1000.0f;
        StartCoroutine(ShowHeartsAtPos(pos, heartCount, heartPopDelay));
    }

    /// <summary>
    /// The start point is converted into heartsVFXCanvas space once. The pre-decrement loop runs
    /// exactly heartCount times: 3 runs with 2, 1 and 0, and 0 or less runs none. The wait also
    /// follows the last heart.
    /// </summary>
    IEnumerator ShowHeartsAtPos(Vector3 startPosition, int heartCount, float delay)
    {
        Vector2 position = Singleton<PlaneProj>.Instance.WorldToRect(startPosition, heartsVFXCanvas);

        while (--heartCount >= 0)
        {
            PopHeartFromPositionToScore(false, position);
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// A minigame start clears the gameplay and confetti pools after the short delay in
    /// StopAllVFXCoroutine.
    /// </summary>
    void OnMinigameStarted(MiniGame arg0)
    {
        StartCoroutine(StopAllVFXCoroutine());
    }

    /// <summary>
    /// Acts at once on the two heart pools only, unlike StopAllVFX, which is delayed and also
    /// covers confetti.
    /// </summary>
    public void DeactivateGameplayVFX()
    {
        spinningHeartsPool.DeactivateAll();
        smcParticlesPool.DeactivateAll();
    }

    public void DeactivateConfettiVFX()
    {
        confettiParticlesPool.DeactivateAll();
        confettiRainParticlesPool.DeactivateAll();
    }

    /// <summary>
    /// Public entry point to the delayed stop; it returns right away.
    /// </summary>
    public void StopAllVFX()
    {
        StartCoroutine(StopAllVFXCoroutine());
    }

    IEnumerator StopAllVFXCoroutine()
    {
        // little delay to make sure we don't flash to black, while transitioning to level map
        yield return new WaitForSeconds(0.1f);

        // The click, minigame, mood and in-world heart pools are left alone here.
        spinningHeartsPool.DespawnAll();
        smcParticlesPool.DespawnAll();
        confettiParticlesPool.DespawnAll();
        confettiRainParticlesPool.DespawnAll();
    }

    /// <summary>
    /// A clock appears only for animations longer than minimumTimeForClock. It is placed on a new
    /// balloon canvas at the customer's anchor, and the canvas is named after the customer. With
    /// levelTime 12000 and duration 800 the clock runs from 12000 to 12800. Clocks are
    /// instantiated, not pooled.
    /// </summary>
    void OnCustomerWorkStarted(CustomerAndAnimation customerService)
    {
        if (customerService.animation.duration > minimumTimeForClock)
        {
            var clockCanvas = PlaneProjHelper.AddBalloonCanvas(customerService.customer.Character.GetBalloonAnchorPosition(), true);
            clockCanvas.name = customerService.customer.name + "_ClockCanvas";

            var workClockVFX = Instantiate(workClock);
            workClockVFX.transform.SetParent(clockCanvas.transform, false);
            workClockVFX.StartTime = LevelScheduler.levelTime;
            workClockVFX.EndTime = workClockVFX.StartTime + customerService.animation.duration;
        }
    }

    void OnSelfCookingStarted(SelfCookingItemButton selfCookingItemButton)
    {
        // Needs both decay enabled and at least one clock point; otherwise no clock is shown.
        if (selfCookingItemButton.decays && selfCookingItemButton.clockPoint.Count > 0)
        {
            var clockCanvas = PlaneProjHelper.AddBalloonCanvas(selfCookingItemButton.clockPoint.WorldPosition, true);
            clockCanvas.name = selfCookingItemButton.name + "_DecayCanvas";

            var decayClockVFX = Instantiate(decayClock);
            decayClockVFX.transform.SetParent(clockCanvas.transform, false);
            decayClockVFX.StartTime = LevelScheduler.levelTime;
            decayClockVFX.parentButton = selfCookingItemButton;

            // The three phase durations are passed as they are; DecayClock_UI combines them with
            // StartTime.
            decayClockVFX.CookingDuration = selfCookingItemButton.selfCookingDuration;
            decayClockVFX.ReadyDuration = selfCookingItemButton.readyDuration;
            decayClockVFX.DecayDuration = selfCookingItemButton.decayDuration;
        }
    }

    /// <summary>
    /// Static, so it reaches the icon and anchor through the singleton instance; the message stays
    /// up for 1000 before its disappear animation.
    /// </summary>
    public static void ShowStartOfService()
    {
        string text = Localization.Localize("gamePlay_vfxText_startOfService");
        Singleton<VFXManager>.Instance.CreateMessageFeedbackTextVFX(text, 1000, new Sprite[] { Singleton<VFXManager>.Instance.startOfServiceIcon }, false, Singleton<VFXManager>.Instance.messageFeedbackVFXAnchor.position);
    }

    /// <summary>
    /// Challenge levels get neither the message nor any music change.
    /// </summary>
    void OnStartOfService(LevelComposition levelCompo)
    {
        if (levelCompo.challengeLevel)
        {
            return;
        }

        ShowStartOfService();

        // don't play level music just yet if level has intro cinematic
        if (CineDirectorController.HasTutorialAfterIntro())
        {
            Singleton<MusicManager>.Instance.InterruptWithMusic(ScriptableObjectSingleton<GameParameters>.Instance.enteringShopMusic);
        }
        else
        {
            Singleton<MusicManager>.Instance.Play(ScriptableObjectSingleton<GameParameters>.Instance.enteringShopMusic);
            // The shop-entry music plays first, and the location music replaces it after the
            // 2-second wait in PlayLevelMusicDelayed.
            StartCoroutine(PlayLevelMusicDelayed(levelCompo.balancing.location.locationMusic));
        }
    }

    /// <summary>
    /// WaitForSeconds counts scaled game time, so pausing the time scale also delays the music.
    /// </summary>
    IEnumerator PlayLevelMusicDelayed(Music music)
    {
        yield return new WaitForSeconds(2);
        Singleton<MusicManager>.Instance.Play(music);
    }

    /// <summary>
    /// A fixed English message, shown at the same anchor as the other banners.
    /// </summary>
    void OnStartOfShop()
    {
        CreateMessageFeedbackTextVFX("Welcome to the Shop!", 1000, null, false, messageFeedbackVFXAnchor.position);
    }

    /// <summary>
    /// Builds "+{MaxScore} {text}", so a MaxScore of 50 gives "+50 " followed by the localized
    /// word. Success particles appear at the origin.
    /// </summary>
    void OnTierLevelReached(SmcTier tier)
    {
        var text = Localization.Localize("gamePlay_vfxText_likes");
        var completeText = string.Format("+{0} {1}", tier.MaxScore, text);
        CreateMessageFeedbackTextVFX(completeText, 1000, null, false, messageFeedbackVFXAnchor.position);
        CreateParticlesOnPosition(minigameSuccessParticlesPool, Vector3.zero);
    }

    void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    /// <summary>
    /// Hearts are skipped when the customer's station hides mood. A missing prefab is logged and
    /// stops the method before any pool is used. A Station source with a current station starts the
    /// heart at the station; every other case starts it at the hero.
    /// </summary>
    void OnMoodIncreased(Customer customer)
    {
        if (customer.currentStation && customer.currentStation.parameters.IsHidingCustomersMood)
        {
            return;
        }

        if (inWorldHeartVFX == null)
        {
            Debug.LogError("inWorldHeartVFX is not set in VFX manager");
            return;
        }

        if (customer.mood.MoodChangeSource == CustomerMood.MoodSource.Station && customer.currentStation)
        {
            PopHeartFromStationToCustomer(customer.currentStation, customer);
        }
        else
        {
            PopHeartFromHeroToCustomer(customer);
        }

        // This in-world heart is spawned in addition to the flying heart above.
        var customerHeart = inWorldHeartVFXPool.Spawn() as InWorldHeartVFX;
        customerHeart.InitForCustomer(customer);
    }

    /// <summary>
    /// Checkout hearts fly upside down and fire checkoutHeartReachedScore with the customer's
    /// multiplier when they arrive.
    /// </summary>
    void PopCheckoutHeartToScore(Customer customer)
    {
        PopHeartFromCustomerToScore(customer, true, GameEventSystem.Events.checkoutHeartReachedScore);
    }

    /// <summary>
    /// Does nothing for a null customer. The start is the balloon anchor offset by the first heart
    /// slot of CustomerMoodUI, converted into overlay canvas space; the customer's golden mood
    /// picks the heart look.
    /// </summary>
    private void PopHeartFromCustomerToScore(Customer customer, bool upsideDown = false, GameEvent<float> eventToSend = null)
    {
        if (customer == null)
        {
            return;
        }

        PopHeartFromPositionToScore(customer.mood.IsGolden(), Singleton<PlaneProj>.Instance.WorldToRect(customer.Character.GetBalloonAnchorPosition() + customer.GetComponent<CustomerMoodUI>().FirstHeartPosition(), overlayVFXCanvas), upsideDown, eventToSend,
                                    customer.HeartPointMultiplier);
    }

    /// <summary>
    /// Button hearts are never golden and always use a multiplier of 1.
    /// </summary>
    public void PopHeartFromGameButtoToScore(GameButton button, bool upsideDown = false, GameEvent<float> eventToSend = null)
    {
        if (button == null)
        {
            return;
        }

        PopHeartFromPositionToScore(false, Singleton<PlaneProj>.Instance.WorldToRect(button.transform.position, overlayVFXCanvas), upsideDown, eventToSend, 1f);
    }

    /// <summary>
    /// The score bar target is read once at spawn, from the bar's current fill, so later fill
    /// changes do not move it. upsideDown maps to upFactor -1, and the trail is always requested.
    /// </summary>
    public void PopHeartFromPositionToScore(bool isGolden, Vector2 position, bool upsideDown = false, GameEvent<float> eventToSend = null, float heartMultiplier = 1f)
    {
        Vector3 scoreBarPos = ScoreBar.BarPositionForCurrentFill(overlayVFXCanvas);
        PopHeartScore(isGolden, position, scoreBarPos, upFactor: (upsideDown ? -1 : 1), showTrail: true, eventToSend: eventToSend, heartMultiplier: heartMultiplier);
    }

    /// <summary>
    /// The start point is fixed at the hero's anchor when the heart spawns. The destination is
    /// passed as a function that reads the customer's balloon anchor whenever it is evaluated. On
    /// arrival a sound plays and the customer's mood UI is told the heart landed.
    /// </summary>
    void PopHeartFromHeroToCustomer(Customer customer)
    {
        if (customer == null)
        {
            return;
        }

        Vector2 from = Singleton<PlaneProj>.Instance.WorldToRect(hero.Character.GetBalloonAnchorPosition(), overlayVFXCanvas);
        PopHeart(customer.mood.IsGolden(), from, () => Singleton<PlaneProj>.Instance.WorldToRect(customer.Character.GetBalloonAnchorPosition(), overlayVFXCanvas), 5, false, null, () =>
        {
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.customerMoodIncreasedSFX, ScriptableObjectSingleton<GameParameters>.Instance.customerAMG);
            customer.moodUI.OnHeartArrivedOnMoodUI();
        });
    }

    /// <summary>
    /// Starts from the station's customer point nearest the customer and converts both ends into
    /// heartsVFXCanvas space; otherwise it matches the hero-to-customer path.
    /// </summary>
    public void PopHeartFromStationToCustomer(Station aStation, Customer aCustomer)
    {
        if (aCustomer == null)
        {
            return;
        }

        Vector2 from = Singleton<PlaneProj>.Instance.WorldToRect(aStation.customerPoints.NearestWorldPoint(aCustomer.transformCached.position).WorldPosition, heartsVFXCanvas);
        PopHeart(aCustomer.mood.IsGolden(), from, () => Singleton<PlaneProj>.Instance.WorldToRect(aCustomer.Character.GetBalloonAnchorPosition(), heartsVFXCanvas), 5, false, null, () =>
        {
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.customerMoodIncreasedSFX, ScriptableObjectSingleton<GameParameters>.Instance.customerAMG);
            aCustomer.moodUI.OnHeartArrivedOnMoodUI();
        });
    }

    /// <summary>
    /// Parents the heart to the overlay canvas, and timeToLive equals the travel time. The trail
    /// here ignores VFXEnabled. On arrival the event receives heartMultiplier first, then
    /// functionToCall runs.
    /// </summary>
    private void PopHeartScore(bool isGolden, Vector2 from, Vector2 to, float upFactor = 1f, bool showTrail = false, GameEvent<float> eventToSend = null, System.Action functionToCall = null, float heartMultiplier = 1f)
    {
        var heartComponent = spinningHeartsPool.Spawn() as SpinningHeart_UI;
        heartComponent.timeToLive = ScriptableObjectSingleton<GameParameters>.Instance.heartFXTravelDuration;
        heartComponent.transform.SetParent(overlayVFXCanvas, false);
        heartComponent.SetTrailVisibility(showTrail);
        if (isGolden) { heartComponent.SetForGoldenHeart(); } else { heartComponent.SetForNormalHeart(); }
        MoveTransformWithCMR.Instance.MoveRectTransform(heartComponent.GetComponent<RectTransform>(), from, to, ScriptableObjectSingleton<GameParameters>.Instance.heartFXTravelDuration, upFactor, () =>
        {
            if (eventToSend != null)
                eventToSend.Invoke(heartMultiplier);
            if (functionToCall != null)
                functionToCall.Invoke();
        });
    }

    /// <summary>
    /// The sound plays at spawn, not on arrival. The particle gets no golden or normal setup, and
    /// SmcParticleReachedScore fires when it reaches the converted target.
    /// </summary>
    void PopSmcParticle(SmcParticleDestination smcParticleDestination)
    {
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.SmcScoreGainedSFX, ScriptableObjectSingleton<GameParameters>.Instance.scoreAMG);

        Vector2 from = Singleton<PlaneProj>.Instance.WorldToRect(smcParticleDestination.From, overlayVFXCanvas);
        Vector2 to = Singleton<PlaneProj>.Instance.WorldToRect(smcParticleDestination.To, overlayVFXCanvas);

        var heartComponent = smcParticlesPool.Spawn() as SpinningHeart_UI;
        heartComponent.timeToLive = ScriptableObjectSingleton<GameParameters>.Instance.heartFXTravelDuration;
        heartComponent.transform.SetParent(overlayVFXCanvas, false);
        heartComponent.SetTrailVisibility(true);
        MoveTransformWithCMR.Instance.MoveRectTransform(heartComponent.GetComponent<RectTransform>(), from, to, ScriptableObjectSingleton<GameParameters>.Instance.heartFXTravelDuration, 1f, () =>
        {
            if (GameEventSystem.Events.SmcParticleReachedScore != null)
                GameEventSystem.Events.SmcParticleReachedScore.Invoke();
        });
    }

    /// <summary>
    /// Confetti bursts at the origin; PopConfettiRainParticles uses the position from the event
    /// instead.
    /// </summary>
    void PopConfettiParticles()
    {
        CreateParticlesOnPosition(confettiParticlesPool, Vector3.zero);
    }

    void PopConfettiRainParticles(Vector3 pos)
    {
        CreateParticlesOnPosition(confettiRainParticlesPool, pos);
    }

    /// <summary>
    /// Public fixed-target version. It parents to heartsVFXCanvas and shows a trail only when one
    /// is requested and VFXEnabled is true; its event takes no value, unlike PopHeartScore.
    /// </summary>
    public void PopHeart(bool isGolden, Vector2 from, Vector2 to, float upFactor = 1f, bool showTrail = false, GameEvent eventToSend = null, System.Action functionToCall = null)
    {
        var heartComponent = spinningHeartsPool.Spawn() as SpinningHeart_UI;
        heartComponent.timeToLive = ScriptableObjectSingleton<GameParameters>.Instance.heartFXTravelDuration;
        heartComponent.transform.SetParent(heartsVFXCanvas, false);
        heartComponent.SetTrailVisibility(showTrail && VFXEnabled);
        if (isGolden) { heartComponent.SetForGoldenHeart(); } else { heartComponent.SetForNormalHeart(); }
        MoveTransformWithCMR.Instance.MoveRectTransform(heartComponent.GetComponent<RectTransform>(), from, to, ScriptableObjectSingleton<GameParameters>.Instance.heartFXTravelDuration, upFactor, () =>
        {
            if (eventToSend != null)
                eventToSend.Invoke();
            if (functionToCall != null)
                functionToCall.Invoke();
        });
    }

    /// <summary>
    /// Same as the fixed-target overload, but the destination is a function handed to the mover
    /// instead of a point.
    /// </summary>
    void PopHeart(bool isGolden, Vector2 from, System.Func<Vector2> to, float upFactor = 1f, bool showTrail = false, GameEvent eventToSend = null, System.Action functionToCall = null)
    {
        var heartComponent = spinningHeartsPool.Spawn() as SpinningHeart_UI;
        heartComponent.timeToLive = ScriptableObjectSingleton<GameParameters>.Instance.heartFXTravelDuration;
        heartComponent.transform.SetParent(heartsVFXCanvas, false);
        heartComponent.SetTrailVisibility(showTrail && VFXEnabled);
        if (isGolden) { heartComponent.SetForGoldenHeart(); } else { heartComponent.SetForNormalHeart(); }
        MoveTransformWithCMR.Instance.MoveRectTransform(heartComponent.GetComponent<RectTransform>(), from, to, ScriptableObjectSingleton<GameParameters>.Instance.heartFXTravelDuration, upFactor, () =>
        {
            if (eventToSend != null)
                eventToSend.Invoke();
            if (functionToCall != null)
                functionToCall.Invoke();
        });
    }

    /// <summary>
    /// GameParameters maps the combo value to both the text and the score; the popup appears at the
    /// hero's balloon anchor.
    /// </summary>
    void OnCheckoutCombo(int comboValue)
    {
        CreateScoreTextVFX(ScriptableObjectSingleton<GameParameters>.Instance.TextForCheckoutCombo(comboValue), ScriptableObjectSingleton<GameParameters>.Instance.ScoreForCheckoutCombo(comboValue), hero.Character.GetBalloonAnchorPosition(), checkoutComboVFXPrefab);
    }

    /// <summary>
    /// Values below 1 show nothing; anything else is shown after a wait of 10 through
    /// WaitForDurationInLevel.
    /// </summary>
    void OnServiceChainCombo(int comboValue)
    {
        if (comboValue < 1)
        {
            return;
        }

        StartCoroutine(ServiceChainComboCoroutine(comboValue));
    }

    protected IEnumerator ServiceChainComboCoroutine(int comboValue)
    {
        yield return new WaitForDurationInLevel(10);
        CreateScoreTextVFX(ScriptableObjectSingleton<GameParameters>.Instance.TextForServiceChaiCombo(comboValue), ScriptableObjectSingleton<GameParameters>.Instance.ScoreForServiceChainCombo(comboValue), hero.Character.GetBalloonAnchorPosition(), serviceChainComboVFXPrefab);
    }

    /// <summary>
    /// Last score seen. It starts at 0, is updated before the threshold checks, and is not reset
    /// anywhere in this class.
    /// </summary>
    protected int previousScore;
    /// <summary>
    /// Checks the three starScore thresholds in order and returns at the first one the new score
    /// has not reached. A star is announced only when the old score was below its threshold and the
    /// new one is at or above it. With thresholds 100/200/300, moving from 90 to 250 announces
    /// stars 1 and 2 in one call, each with its own sound.
    /// </summary>
    void OnScoreChanged(int score)
    {
        int oldScore = previousScore;
        previousScore = score;

        if (score < Singleton<LevelScheduler>.Instance.CurrentLevel.starScore[0]) { return; }
        if (oldScore < Singleton<LevelScheduler>.Instance.CurrentLevel.starScore[0])
        {
            OnStarReached(1);
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.firstStarReachedSFX, ScriptableObjectSingleton<GameParameters>.Instance.scoreAMG);
        }

        if (score < Singleton<LevelScheduler>.Instance.CurrentLevel.starScore[1]) { return; }
        if (oldScore < Singleton<LevelScheduler>.Instance.CurrentLevel.starScore[1])
        {
            OnStarReached(2);
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.secondStarReachedSFX, ScriptableObjectSingleton<GameParameters>.Instance.scoreAMG);
        }

        if (score < Singleton<LevelScheduler>.Instance.CurrentLevel.starScore[2]) { return; }
        if (oldScore < Singleton<LevelScheduler>.Instance.CurrentLevel.starScore[2])
        {
            OnStarReached(3);
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.thirdStarReachedSFX, ScriptableObjectSingleton<GameParameters>.Instance.scoreAMG);
        }
    }

    /// <summary>
    /// Shows one star icon per star reached and picks the plural key when star &gt; 1. The display
    /// time is 800 + star × 200: 1000, 1200 or 1400. Particles play only for star 2 or 3, and only
    /// if particlesCountForStars has that index.
    /// </summary>
    void OnStarReached(int star)
    {
        var icons = new List<Sprite>();
        for (int i = 0; i < star; i++)
        {
            icons.Add(Singleton<VFXManager>.Instance.starIcon);
        }

        var singleStar = Localization.Localize("gamePlay_vfxText_star", star.ToString());
        var multipleStars = Localization.Localize("gamePlay_vfxText_stars", star.ToString());
        var text = star > 1 ? multipleStars : singleStar;
        var reached = Localization.Localize("gamePlay_vfxText_reached");

        VFXMessageFeedbackUI feedback = CreateMessageFeedbackTextVFX(text, 800 + star * 200, icons.ToArray(), true, messageFeedbackVFXAnchor.position);

        if (star - 1 > 0 && star - 1 < particlesCountForStars.Length)
        {
            feedback.PlayParticles(particlesCountForStars[star - 1]);
        }
    }

    /// <summary>
    /// Shows the end banner with its icon and interrupts the current track with the end-of-service
    /// music.
    /// </summary>
    protected void OnEndOfService()
    {
        var text = Localization.Localize("gamePlay_vfxText_endOfService");
        CreateMessageFeedbackTextVFX(text, 1000, new Sprite[] { Singleton<VFXManager>.Instance.endOfServiceIcon }, false, messageFeedbackVFXAnchor.position);
        Singleton<MusicManager>.Instance.InterruptWithMusic(ScriptableObjectSingleton<GameParameters>.Instance.endOfServiceMusic);
    }

    /// <summary>
    /// The only quick bonus that also sends a heart to the score, firing
    /// quickAssignHeartReachedScore right side up.
    /// </summary>
    void OnQuickAssign(Customer aCustomer)
    {
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.BonusSoundSFX, ScriptableObjectSingleton<GameParameters>.Instance.customerAMG);
        string text = Localization.Localize("gamePlay_vfxText_qAssign");
        CreateGenericTextVFX(text, aCustomer.Character.GetBalloonAnchorPosition());

        PopHeartFromCustomerToScore(aCustomer, false, GameEventSystem.Events.quickAssignHeartReachedScore);
    }

    /// <summary>
    /// Quick service and quick action below only play the bonus sound and show text at the
    /// customer.
    /// </summary>
    void OnQuickService(Customer aCustomer)
    {
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.BonusSoundSFX, ScriptableObjectSingleton<GameParameters>.Instance.customerAMG);
        string text = Localization.Localize("gamePlay_vfxText_qService");
        CreateGenericTextVFX(text, aCustomer.Character.GetBalloonAnchorPosition());
    }

    void OnQuickAction(Customer aCustomer)
    {
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.BonusSoundSFX, ScriptableObjectSingleton<GameParameters>.Instance.customerAMG);
        string text = Localization.Localize("gamePlay_vfxText_qAction");
        CreateGenericTextVFX(text, aCustomer.Character.GetBalloonAnchorPosition());
    }

    /// <summary>
    /// The clean-station score is appended to the text, so a ScorePerCleanStation of 10 adds "
    /// +10".
    /// </summary>
    void OnTrashCleaned(Vector3 position)
    {
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.BonusSoundSFX, ScriptableObjectSingleton<GameParameters>.Instance.customerAMG);
        string text = Localization.Localize("gamePlay_vfxText_cleanBonus");
        CreateGenericTextVFX(text + " +" + ScriptableObjectSingleton<GameParameters>.Instance.ScorePerCleanStation, position);
    }

    /// <summary>
    /// Minigame click particles at the given point, flattened to z 0 by CreateParticlesOnPosition.
    /// </summary>
    void OnEventProgress(Vector2 pos)
    {
        CreateParticlesOnPosition(minigameClickParticlesPool, pos);
    }

    /// <summary>
    /// Each call creates its own canvas at the world position. The feedback keeps a reference to
    /// that canvas, and the canvas takes the feedback's layer so both render on the same layer.
    /// </summary>
    private void CreateGenericTextVFX(string textValue, Vector3 worldPosition)
    {
        var feedbackCanvas = PlaneProjHelper.AddTextVFXCanvas(worldPosition);

        GenericTextFeedbackUI feedback = Instantiate(genericTextVFXPrefab);
        feedback.text.text = textValue;
        feedback.transform.SetParent(feedbackCanvas.transform, false);
        feedback.parentCanvas = feedbackCanvas;

        feedbackCanvas.gameObject.layer = feedback.gameObject.layer;
    }

    /// <summary>
    /// Initialize runs before parenting. The instance is returned so callers such as OnStarReached
    /// can play particles on it.
    /// </summary>
    public VFXMessageFeedbackUI CreateMessageFeedbackTextVFX(string textValue, int delayBeforeDisappearAnimation, Sprite[] iconsSprites, bool useUnlockVFX, Vector3 worldPosition)
    {
        var feedbackCanvas = PlaneProjHelper.AddTextVFXCanvas(worldPosition);

        VFXMessageFeedbackUI feedback = Instantiate(messageFeedbackVFXPrefab);
        feedback.messageText.text = textValue;
        feedback.delayBeforeDisappearAnimation = delayBeforeDisappearAnimation;
        feedback.Initialize(iconsSprites, useUnlockVFX);
        feedback.transform.SetParent(feedbackCanvas.transform, false);
        feedback.parentCanvas = feedbackCanvas;
        return feedback;
    }

    /// <summary>
    /// The "+0;-0" format gives 15 as "+15" and -3 as "-3"; zero uses the first section and shows
    /// as "+0".
    /// </summary>
    private TextWithScoreFeedbackUI CreateScoreTextVFX(string textValue, int score, Vector3 worldPosition, TextWithScoreFeedbackUI textWithScoreVFXPrefab)
    {
        var feedbackCanvas = PlaneProjHelper.AddTextVFXCanvas(worldPosition);

        TextWithScoreFeedbackUI feedback = Instantiate(textWithScoreVFXPrefab);
        feedback.feedbackText.text = textValue;
        feedback.scoreText.text = score.ToString("+0;-0"); // add '+' sign for positive scores
        feedback.transform.SetParent(feedbackCanvas.transform, false);
        feedback.parentCanvas = feedbackCanvas;
        return feedback;
    }

    /// <summary>
    /// Always placed at the message anchor; the delay before disappearing comes from the event
    /// payload.
    /// </summary>
    private void ShowSimpleText(FeedbackSimpleText feedback)
    {
        var feedbackCanvas = PlaneProjHelper.AddTextVFXCanvas(messageFeedbackVFXAnchor.position);

        VFXSimpleText simpleText = Instantiate(simpleTextVFXPrefab);
        simpleText.SetText(feedback.text);
        simpleText.delayBeforeDisappearAnimation = feedback.delayBeforeDisappear;
        simpleText.transform.SetParent(feedbackCanvas.transform, false);
        simpleText.parentCanvas = feedbackCanvas;
    }

    /// <summary>
    /// Progress particles follow the mouse position, not a position in the minigame.
    /// </summary>
    void OnMinigameProgress(MiniGame arg0)
    {
        CreateParticlesOnClick(minigameClickParticlesPool);
    }

    void OnMinigameButtonClick(Vector3 particlePosition)
    {
        CreateParticlesOnPosition(minigameClickParticlesPool, particlePosition);
    }

    /// <summary>
    /// Success particles appear at the origin whatever value is passed; the phone version below
    /// does the same.
    /// </summary>
    void OnMinigameSuccess(int value)
    {
        CreateParticlesOnPosition(minigameSuccessParticlesPool, Vector3.zero);
    }

    void OnPhoneMinigameSuccess()
    {
        CreateParticlesOnPosition(minigameSuccessParticlesPool, Vector3.zero);
    }

    void OnGameButtonClicked(GameButton arg0)
    {
        CreateParticlesOnClick(clickParticlesPool);
    }

    void OnBalloonClicked(Customer arg0)
    {
        CreateParticlesOnClick(clickParticlesPool);
    }

    /// <summary>
    /// The mouse position's z is set to 0, the camera distance that ScreenToWorldPoint takes,
    /// before converting with the main camera.
    /// </summary>
    private void CreateParticlesOnClick(AutoDespawnPool particle)
    {
        AutoDespawnPoolableMono feedback = particle.Spawn();
        Vector3 position = Input.mousePosition;
        position.z = 0;

        feedback.transform.position = PlaneProj.GetMainCamera().ScreenToWorldPoint(position);
    }

    /// <summary>
    /// Only x and y are kept; z is forced to 0.
    /// </summary>
    private void CreateParticlesOnPosition(AutoDespawnPool particle, Vector3 position)
    {
        AutoDespawnPoolableMono feedback = particle.Spawn();

        feedback.transform.position = new Vector3(position.x, position.y, 0);
    }

    /// <summary>
    /// The pool is chosen by an exact, case-sensitive match on the name in the event; only the two
    /// names below select a pool.
    /// </summary>
    void CreateParticlesOnTransform(VFXPosition position)
    {
        AutoDespawnPoolableMono particle = null;
        switch (position.particle)
        {
            case "minigameClickParticlesPool":
                particle = minigameClickParticlesPool.Spawn();
                break;
            case "minigameSuccessParticlesPool":
                particle = minigameSuccessParticlesPool.Spawn();
                break;
            default:
                break;
        }
        particle.transform.position = position.target.position;
    }

    /// <summary>
    /// A mood-drop icon is placed at the customer's balloon anchor in heartsVFXCanvas space, plus a
    /// falling-heart particle bound to the customer.
    /// </summary>
    void OnMoodDrop(Customer theCustomer)
    {
        AutoDespawnPoolableMono feedback = moodDropPool.Spawn();
        feedback.GetComponent<RectTransform>().anchoredPosition = Singleton<PlaneProj>.Instance.WorldToRect(theCustomer.Character.GetBalloonAnchorPosition(), heartsVFXCanvas);
        var heart = moodDropParticlesPool.Spawn() as InWorldHeartVFX;
        heart.InitForCustomer(theCustomer);
    }

    /// <summary>
    /// Instantiated rather than pooled. Reparenting keeps the world position, so scale is reset to
    /// 1 afterwards, and the object is destroyed after liveTime seconds.
    /// </summary>
    public void PopParticleVFX(GameObject particleVFXPrefab, Vector2 position, float liveTime = 1f)
    {
        GameObject feedback = Instantiate(particleVFXPrefab, position, Quaternion.identity);
        feedback.transform.SetParent(overlayVFXCanvas, true);
        feedback.transform.localScale = Vector3.one;
        Destroy(feedback, liveTime);
    }

    /// <summary>
    /// Both points are converted into overlay canvas space while the effect is parented to
    /// heartsVFXCanvas. Scale is reset after the world-keeping SetParent, and the effect moves over
    /// the heart travel duration.
    /// </summary>
    public void PhotoParticles(Vector2 from, Vector2 to)
    {
        from = Singleton<PlaneProj>.Instance.WorldToRect(from, overlayVFXCanvas);
        to = Singleton<PlaneProj>.Instance.WorldToRect(to, overlayVFXCanvas);
        var particleVFX = Instantiate(photoVFX);
        var rectTransform = particleVFX.GetComponent<RectTransform>();
        rectTransform.SetParent(heartsVFXCanvas);
        rectTransform.localScale = Vector3.one;
        MoveTransformWithCMR.Instance.MoveRectTransform(rectTransform, from, to, ScriptableObjectSingleton<GameParameters>.Instance.heartFXTravelDuration, 1f);
    }

    /// <summary>
    /// Instantiated unparented at the world position with the given scale, and destroyed after 1
    /// second.
    /// </summary>
    public void PopUpgradedParticles(Vector3 position, Vector3 scale)
    {
        var upgradedVFXGO = Instantiate(upgradedVFX, position, Quaternion.identity);
        var rectTransform = upgradedVFXGO.GetComponent<RectTransform>();
        rectTransform.localScale = scale;
        Destroy(upgradedVFXGO, 1f);
    }
}
