/*
 * Runs the end-of-shift result popup. Initialize sets which reward sections are visible, pays
 * money for new stars and diamonds for a completed objective into PlayerData, and fills the texts.
 * The FillScore coroutine then reveals the mouse reward, plays sounds and refreshes the money text
 * with the saved value. OnEnable fades in the background gradient and the level's character model,
 * and OnSuccess or OnFailed later makes that character react. The restart and continue buttons
 * stay disabled from OnOpening until OnOpened.
 */
using UnityEngine.UI;
using ELRENOR;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class EndOfShiftPopup : ResultScreenPopup
{
    [SerializeField] private GameObject mouseReward;
    [SerializeField] private GameObject challengeReward;

    [SerializeField] private GameObject mouseHolder;
    [SerializeField] private GameObject diamondHolder;
    [SerializeField] private GameObject likesHolder;

    [SerializeField] private Button continueButton;
    [SerializeField] private Button restartButton;
    
    [SerializeField] private TextMeshProUGUI likesText;
    [SerializeField] private TextMeshProUGUI money;
    [SerializeField] private TextMeshProUGUI diamondsText;

    [SerializeField] private Transform endConfettiParent;
    [SerializeField] private Transform endConfettiAnchor;

    [SerializeField] private GameObject ellaModel;
    [SerializeField] private GameObject gabrielModel;

    [SerializeField] private SpriteRenderer backSprite;
    
    [SerializeField] private Image likesTierSprite;

    /// <summary>
    /// Set on the first continue press and never reset in this class, so later presses on the same
    /// instance are ignored.
    /// </summary>
    private bool continueClicked;

    /// <summary>
    /// Found under the chosen character model; when it is null, AnimateCharacterCoroutine ends
    /// without animating.
    /// </summary>
    private SimpleAnimation charAnimation;

    private void OnEnable()
    {
        InitAnimatedCharacter();
       
        // Plays the "Opened" state directly each time the popup is enabled.
        animator.Play("Opened");
    }

    private void OnDisable()
    {
        // Stops character reaction coroutines that are still waiting, so they don't cross-fade
        // after the popup is hidden.
        StopAllCoroutines();
    }

    public override void OnOpening()
    {
        // Turning the Button components off means clicks during the opening animation are not
        // received.
        restartButton.enabled = false;
        continueButton.enabled = false;
        
        base.OnOpening();
    }

    public override void OnOpened()
    {
        restartButton.enabled = true;
        continueButton.enabled = true;
        base.OnOpened();
    }
    public override void OnTryAgainButtonClicked()
    {
        // Confetti is switched off before the base class handles the retry.
        Singleton<VFXManager>.Instance.DeactivateConfettiVFX();
        base.OnTryAgainButtonClicked();
    }

    public override void OnContinueButtonPressed()
    {
        if (continueClicked)
            return;

        Singleton<VFXManager>.Instance.DeactivateConfettiVFX();
        continueClicked = true;
        base.OnContinueButtonPressed();
    }

    public override void Initialize()
    {
        base.Initialize();
        // Each holder appears only when the current level uses that feature: mouse, objective or
        // SMC meter.
        mouseHolder.SetActive(Singleton<LevelScheduler>.Instance.CurrentLevel.hasMouse);
        diamondHolder.SetActive(Singleton<LevelScheduler>.Instance.CurrentLevel.HasObjective());
        likesHolder.SetActive(Singleton<LevelScheduler>.Instance.CurrentLevel.uiVisibility.smcMeter);
        likesTierSprite.sprite = SmcManager.Instance.GetCurrentTier.TierSprite;

        string levelMoneyKey = "BalanceMoney_" + Singleton<LevelScheduler>.Instance.CurrentLevel.name;
        // Shows the stored best star count times the money per star, before this run's payout; a
        // stored 2 at 10 each shows "20". FillScore updates it after the payout is saved.
        money.text = (PlayerData.LoadInt(levelMoneyKey, 0) * ScriptableObjectSingleton<GameParameters>.Instance.moneyForEachStarReached).ToString();
        GiveMoneyToPlayerPerStar(AutoSingleton<ScoreSystem>.Instance.GetStarsReached());

        int nbStars = AutoSingleton<ScoreSystem>.Instance.GetStarsReached();
        likesText.text = SmcManager.Instance.SmcScore.ToString();

        LevelBalancing level = Singleton<LevelScheduler>.Instance.CurrentLevel;

        Animator chellengeAnimator = challengeReward.GetComponent<Animator>();
        string challengeRewardKey = "BalanceDiamond_" + Singleton<LevelScheduler>.Instance.CurrentLevel.name;

        // A run with no stars skips the objective section completely: no diamond text is set and
        // no diamonds are given.
        if (nbStars <= 0)
        {
            return;
        }

        if (AutoSingleton<ScoreSystem>.Instance.HasCompletedObjective)
        {
            if (chellengeAnimator)
            {
                // Enabling the animator plays the challenge reward reveal; without an animator,
                // the image is tinted white instead.
                chellengeAnimator.enabled = AutoSingleton<ScoreSystem>.Instance.HasCompletedObjective;

            }
            else
            {
                challengeReward.GetComponent<Image>().color = Color.white;
            }
            // Stores 1 under the level's key to mark its challenge diamond as earned.
            PlayerData.SaveInt(challengeRewardKey, 1);
        }
        // Reads 1 if the objective was ever completed on this level and 0 otherwise, and that
        // value is shown.
        int diamonds = PlayerData.LoadInt(challengeRewardKey, 0);
        diamondsText.text = diamonds.ToString();

        // Adds the stored value when this run completed the objective.
        GiveDiamondsToPlayer(AutoSingleton<ScoreSystem>.Instance.HasCompletedObjective ? diamonds : 0);
    }

    protected override IEnumerator FillScore()
    {
        // The base score fill runs to completion before the mouse reward is revealed.
        yield return base.FillScore();

        Animator mouseAnimator = mouseReward.GetComponent<Animator>();
        if (AutoSingleton<ScoreSystem>.Instance.HasFoundMouse)
        {
            if (mouseAnimator)
            {
                mouseAnimator.enabled = AutoSingleton<ScoreSystem>.Instance.HasFoundMouse;
            }
            else
            {
                mouseReward.GetComponent<Image>().color = Color.white;
            }

        }

        // Mouse sound
        if (AutoSingleton<ScoreSystem>.Instance.HasFoundMouse)
        {
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.mousePopsSFX, ScriptableObjectSingleton<GameParameters>.Instance.resultScreenAMG);
        }

        // Waits half a second, then shows the money value that GiveMoneyToPlayerPerStar saved.
        yield return new WaitForSeconds(0.5f);
        // Update money

        string key = "BalanceMoney_" + Singleton<LevelScheduler>.Instance.CurrentLevel.name;
        money.text = (PlayerData.LoadInt(key, 0) * ScriptableObjectSingleton<GameParameters>.Instance.moneyForEachStarReached).ToString();

        // Objectives
        if (AutoSingleton<ScoreSystem>.Instance.HasCompletedObjective)
        {
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.resultObjectiveReached, ScriptableObjectSingleton<GameParameters>.Instance.resultScreenAMG);
        }
    }

    /// <summary>
    /// The per-level star count is written only when it rises, so a weaker run never lowers it or
    /// takes money away.
    /// </summary>
    protected void GiveMoneyToPlayerPerStar(int nbStars)
    {
        string key = "BalanceMoney_" + Singleton<LevelScheduler>.Instance.CurrentLevel.name;
        int oldStars = PlayerData.LoadInt(key, 0);
        // Pays only the stars that beat the stored count: stored 1, now 3 at 10 each earns 20.
        if (nbStars - oldStars > 0)
        {
            int moneyToEarn = (nbStars - oldStars) * ScriptableObjectSingleton<GameParameters>.Instance.moneyForEachStarReached;
            PlayerData.SaveInt(key, nbStars);

            int currentMoney = PlayerData.LoadInt("PlayerMoney", 0);
            PlayerData.SaveInt("PlayerMoney", currentMoney + moneyToEarn);
        }
    }

    /// <summary>
    /// Adds the given diamonds to the total, then fires objectiveSucceededForFirstTime when the
    /// current level has a non-null stored result.
    /// </summary>
    protected void GiveDiamondsToPlayer(int diamonds)
    {
        int prevDiamonds = PlayerData.LoadInt("PlayerDiamonds", 0);
        PlayerData.SaveInt("PlayerDiamonds", prevDiamonds + diamonds);

        LevelBalancing level = Singleton<LevelScheduler>.Instance.CurrentLevel;
        if (level && ScoreSystem.HasLevelResult(level))
        {
            ScoreSystem.LevelResult blank = ScoreSystem.GetLevelResult(level);
            if (blank != null)
            {
                GameEventSystem.Events.objectiveSucceededForFirstTime.Invoke();
            }
        }
    }

    private void SpawnEffect()
    {
        GameEventSystem.Events.ConfettiRainParticleSpawn.Invoke(endConfettiAnchor.position);
    }
    
    private void InitAnimatedCharacter()
    {
        // Bar levels use gabrielModel; all other levels use ellaModel.
        bool isBarLevel = Singleton<LevelScheduler>.Instance.IsBar;
        
        // Back Sprite
        Color color1 = backSprite.material.GetColor("_Color");
        Color color2 = backSprite.material.GetColor("_Color2");
        
        // Back set alpha to 0
        SetGradientAlphaMaterial(backSprite.material, color1, color2, 0);
        // Fades the gradient alpha from 0 to 1 over 0.5 s.
        LeanTween.value(this.gameObject,(float f)=> {SetGradientAlphaMaterial(backSprite.material, color1, color2, f);},0f,1f,0.5f);
        
        // Character set alpha to 0
        List<Renderer> charRenderers = new List<Renderer>();
        GameObject charInstance = isBarLevel ? gabrielModel : ellaModel;
        // Only the chosen model is switched on here; the other model keeps its current active
        // state.
        charInstance.SetActive(true);
        charRenderers.AddRange(charInstance.GetComponentsInChildren<Renderer>());
        
        foreach (var rend in charRenderers)
        {
            // Renderer.material gives each renderer its own material instance, so the fade does
            // not change shared materials.
            SetAlphaMaterial(rend.material, 0);
            // Each renderer gets its own 0.5 s tween, and each lambda captures its own loop
            // variable.
            LeanTween.value(this.gameObject,(float f)=> {SetAlphaMaterial(rend.material, f);},0f,1f,0.5f);
        }

        charAnimation = charInstance.GetComponentInChildren<SimpleAnimation>();

    }

    /// <summary>
    /// The first state cross-fades 1.3 s after start and the second 4.5 s after start; an empty
    /// name skips that step.
    /// </summary>
    private IEnumerator AnimateCharacterCoroutine(string animState1 = "", string animState2 = "")
    {
        if (charAnimation == null)
        {
            yield break;
        }
        
        yield return new WaitForSeconds(1.3f);
        if (animState1 != string.Empty)
        {
            charAnimation.CrossFade(animState1,0.2f);
        }

        yield return new WaitForSeconds(3.2f);
        if (animState2 != string.Empty)
        {
            charAnimation.CrossFade(animState2, 0.2f);
        }
    }

    private void SetAlphaMaterial(Material mat, float value)
    {
        mat.SetFloat("_Alpha", value);
    }
    
    /// <summary>
    /// Color is a struct, so changing alpha on the parameters leaves the caller's colours
    /// unchanged.
    /// </summary>
    private void SetGradientAlphaMaterial(Material mat ,Color color1, Color color2, float value)
    {
        color1.a = value;
        color2.a = value;
        
        mat.SetColor("_Color", color1);
        mat.SetColor("_Color2", color2);
    }

    protected override void OnSuccess()
    {
        base.OnSuccess();
        // On success the character plays Excited, then Clapping, and confetti rains from the
        // anchor's position.
        StartCoroutine(AnimateCharacterCoroutine("Excited", "Clapping"));
        SpawnEffect();
    }

    protected override void OnFailed()
    {
        base.OnFailed();
        // On failure only "Sad" plays, and the second step is skipped.
        StartCoroutine(AnimateCharacterCoroutine("Sad"));
    }
}
