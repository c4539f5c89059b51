/*
 * Drives the in-game meter that shows progress through the current SMC tier. Each value-update
 * event does two things: the fill is mapped between minFillAmount and maxFillAmount and the
 * counter label moves to the fill's edge, and a floating "+N" text is spawned. Listeners are added
 * under a GameEventSystem context in OnEnable and removed as a group in OnDisable. Start hands the
 * meter to SmcManager when that manager exists. Reaching a tier plays a sound and opens the tier
 * popup, which waits until a MiniGameWindow on top of the popup stack closes.
 */
using System.Collections;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class SMCMeter : PopupBaseWindow
{
    #region C
    
    /// <summary>
    /// Visible range of the fill image: a progress of 0 maps to minFillAmount and a progress of 1
    /// maps to maxFillAmount.
    /// </summary>
    [SerializeField] [Range (0,1)] float minFillAmount = 0.2f;
    [SerializeField] [Range (0,1)] float maxFillAmount = 0.845f;
    [SerializeField] private FillImage fillImage;
    [SerializeField] private RectTransform followersRectTransform;
    [SerializeField] private Vector2 followersIndicatorOffset;
    [SerializeField] private TextMeshProUGUI followersText;
    [SerializeField] float followersIndicatowVisibleTime = 1f;
    [SerializeField] private TextMeshProUGUI TierText;
    [SerializeField] private GameObject smcRewardPrefab;
    [SerializeField] private Vector2 smcRewardTextPosition;
    [SerializeField] private Animator smcMeterAnimator;
    [SerializeField] private Animator followersCounterAnimator;
    [SerializeField] private Animator followersIconAnimator;
    [SerializeField] private Animator tierAnimator;
    [SerializeField] private TierIcon tierIcon;
    [SerializeField] private bool followersIconAlwaysOn;

    #endregion C

    private void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.pauseClicked.AddListener(delegate { });
            events.levelFinished.AddListener(Close);
            // When the level is cleared, the meter destroys its own GameObject instead of closing.
            events.onClearLevel.AddListener( () => Destroy(gameObject) );
            events.SmcValueUpdateEvent.AddListener(SetSMC);
            events.SmcValueUpdateEvent.AddListener(ShowSMCRewardText);
            events.OnTierLevelReached.AddListener(OnTierLevelReached);
        }
    }

    private void OnDisable()
    {
        // Drops every listener registered under this component's context. OnEnable adds them again
        // on each enable, so without this they would pile up.
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void Start()
    {
        if (SmcManager.Instance)
        {
            SmcManager.Instance.InitSmcMeter(this);
        }
    }

    public void SetSMC(SmcToken smcToken)
    {
        var previousTierMaxScore = SmcManager.Instance.GetPreviousTierMaxScore;
        // Progress inside the current tier, e.g. a previous tier max of 100, a total of 150 and a
        // tier max of 200 give 50/100 = 0.5. Nothing clamps it, so totals outside the tier give
        // values below 0 or above 1.
        float progress = (float)(smcToken.SmcTotalValue-previousTierMaxScore)/(smcToken.MaxTierValue-previousTierMaxScore);
        // Continuing the example with the defaults: 0.2 + 0.5 * (0.845 - 0.2) = 0.5225.
        float newFillAmount = minFillAmount + progress * (maxFillAmount-minFillAmount);

        fillImage.Fill(newFillAmount);
        // Reads fillImage.Size after Fill, so the indicator sits at the new fill edge plus the
        // configured offset.
        followersRectTransform.anchoredPosition = new Vector2(followersIndicatorOffset.x + fillImage.Size.x ,followersIndicatorOffset.y);
        SetFollowersText(smcToken);
        AnimateSMCMeter();
        ShowFollowersIndicator();

        var currentTier = SmcManager.Instance.GetCurrentTier;
        tierIcon.Init(currentTier.TierSprite);
        tierIcon.AnimationFeedback();
        // When the followers icon is meant to stay on, the blink animation is skipped.
        if (!followersIconAlwaysOn)
        {
            AnimateFollowersIcon();
        }
        // CurrentTierIndex is zero-based; UpdateTierText shows index 0 as "T1".
        UpdateTierText(smcToken.CurrentTierIndex);
    }

    private void ShowSMCRewardText(SmcToken smcToken)
    {
        // Each update spawns a separate reward text parented to the meter, so rapid updates can
        // overlap; each copy is destroyed 1.5 seconds later.
        var rewardGO = Instantiate(smcRewardPrefab, transform);
        rewardGO.GetComponent<RectTransform>().anchoredPosition = smcRewardTextPosition;
        var smcRewardText = rewardGO.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        smcRewardText.text = string.Format("+{0}", smcToken.SmcChangedValue);
        Destroy(rewardGO, 1.5f);
    }

    private void SetFollowersText(SmcToken smcToken)
    {
        var currentFollowers = smcToken.SmcTotalValue - SmcManager.Instance.GetPreviousTierMaxScore;
        // Shows the total against the tier maximum, e.g. "150/200 ", not the amount gained within
        // the tier.
        followersText.text = $"{smcToken.SmcTotalValue}/{smcToken.MaxTierValue} ";
    }

    public void OnSMCMeterClick()
    {
        // The animator's "visible" bool is the only record of whether the counter is shown, so
        // clicking toggles it.
        if (followersCounterAnimator.GetBool("visible"))
        {
            HideFollowersIndicator();
        }
        else
        {
            ShowFollowersIndicator();
        }
    }

    #region Animations

    private void ShowFollowersIndicator()
    {
        followersCounterAnimator.SetBool("visible", true);
        // Cancels any pending hide so the visible timer starts over. This stops every coroutine
        // running on this component.
        StopAllCoroutines();
        StartCoroutine(FollowersIndicatorCoroutine(followersIndicatowVisibleTime));
    }

    private void UpdateTierText(int index)
    {
        tierAnimator.Play("TierAddition");
        TierText.text = string.Format("T{0}", index + 1);
    }

    private void HideFollowersIndicator()
    {
        StopAllCoroutines();
        // Hiding goes through the same coroutine with zero delay, so the bool is cleared after the
        // coroutine's first yield rather than at once.
        StartCoroutine(FollowersIndicatorCoroutine(0f));
    }

    private IEnumerator FollowersIndicatorCoroutine (float fadeOutDelay)
    {
        yield return new WaitForSeconds(fadeOutDelay);
        followersCounterAnimator.SetBool("visible", false);
    }

    private void AnimateSMCMeter()
    {
        smcMeterAnimator.Play("SMCMeterBlink");
    }

    private void AnimateFollowersIcon()
    {
        followersIconAnimator.Play("FollowersBlink");
    }

    #endregion Animations

    private void OnTierLevelReached(SmcTier arg0)
    {
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.tierLevelReachedSFX,
            ScriptableObjectSingleton<GameParameters>.Instance.objectiveAMG);
        OpenTierPopup();
    }

    private void OpenTierPopup()
    {
        // If a MiniGameWindow is on top of the popup stack, the tier popup is opened from that
        // window's OnClosedAction; otherwise it opens at once.
        if (PopupManager.stack.Count > 0 && PopupManager.stack[PopupManager.stack.Count-1] is MiniGameWindow)
        {
            (PopupManager.stack[PopupManager.stack.Count-1] as MiniGameWindow).OnClosedAction += () =>
            {
                var tierPopup = PopupManager.PopWindow<TierPopup>(PopupManager.popupList.TierPopup);
                tierPopup.Init();
            };
        }
        else
        {
            var tierPopup = PopupManager.PopWindow<TierPopup>(PopupManager.popupList.TierPopup);
            tierPopup.Init();
        }
    }
}
