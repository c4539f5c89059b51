/*
 * Fills one storybook post card from a StorybookPostInfo and the tier data in SmcManager, and
 * animates its likes gauge and reward unlock. Init picks the tiers around postInfo.SmcIndex,
 * stores the like thresholds the gauge spans and shows the static progress. AnimateUnlocking and
 * the AnimateLikes methods then run LikesGaugeCoroutine, which feeds SetLikesGauge each frame to
 * move the fill, knob, particle speed and pulse. Init must run first, because the animation
 * methods read those thresholds and IsLocked reads postInfo.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Random = UnityEngine.Random;

/// <summary>
/// Handles all generic post UI-related functions: animations, updating texts, updating likes progress
/// </summary>
public class StorybookPostItem : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// Each min/max pair is lerped by gauge progress in SetLikesGauge; at progress 0.5 the defaults
    /// give particle speed 285, pulse scale 1.25 and pulse speed 1.1.
    /// </summary>
    [SerializeField] float minGaugeParticlesSpeed = 220f;
    [SerializeField] float maxGaugeParticlesSpeed = 350f;

    [SerializeField] float minGaugeScalePulseValue = 1.1f;
    [SerializeField] float maxGaugeScalePulseValue = 1.4f;

    [SerializeField] float minGaugeScalePulseSpeed = 0.9f;
    [SerializeField] float maxGaugeScalePulseSpeed = 1.3f;

    [SerializeField] RectTransform rect;

    [SerializeField] GameObject unlockedTierGroup;
    [SerializeField] GameObject lockedTierGroup;

    [SerializeField] RectTransform cardElla;
    [SerializeField] TextMeshProUGUI ellaStatusText;

    [Header("Tier Icons")]
    [SerializeField] GameObject tierCurrentGroup;
    [SerializeField] GameObject tierNextGroup;
    [SerializeField] TierIcon tierIconCurr;
    [SerializeField] TierIcon tierIconNext;
    [SerializeField] TextMeshProUGUI tierTitleCurrText;
    [SerializeField] TextMeshProUGUI tierTitleNextText;
    [SerializeField] TextMeshProUGUI tierLikesCurrText;
    [SerializeField] TextMeshProUGUI tierLikesNextText;

    [Header("Likes Gauge")]
    [SerializeField] Image gaugeFill;
    [SerializeField] RectTransform gaugeKnob;
    [SerializeField] RectTransform gaugeKnobStartPoint;
    [SerializeField] RectTransform gaugeKnobEndPoint;
    [SerializeField] RectTransform likesHolder;
    [SerializeField] TextMeshProUGUI likesText;

    [Header("Reward")]
    [SerializeField] RectTransform rewardGroup;
    [SerializeField] RectTransform rewardLockedGroup;
    [SerializeField] Image rewardImage;
    [SerializeField] Image rewardImageBg;
    [SerializeField] TextMeshProUGUI rewardDescriptionText;
    [SerializeField] TextMeshProUGUI rewardTierTitleText;

    [Header("VFX")]
    [SerializeField] ParticleSystem gaugeParticles;
    [SerializeField] ScalePulse gaugeScalePulse;
    [SerializeField] GameObject rewardUnlockVfx;

    /// <summary>
    /// Progress last computed by Init or LikesGaugeCoroutine; OnSelected restores the fill from it.
    /// </summary>
    private float gaugeVal;
    private Vector2 rewardGroupInitialPos;
    private int tierLikesCurr;
    private int tierLikesNext;
    /// <summary>
    /// Gauge span in likes, never negative; a span of 0 makes the animation methods return at once.
    /// </summary>
    private int tierLikesDiff;

    ParticleSystem.MainModule gaugeParticlesMain;

    StorybookPostInfo postInfo;

    public RectTransform RewardGroup { get { return rewardGroup; } }
    public Vector2 RewardGroupInitialPos { get { return rewardGroupInitialPos; } }
    public int TierLikesNext { get { return tierLikesNext; } }

    public bool IsUnlocked
    {
        // Derived from the locked group's active state, so it reflects what the last Init showed.
        get { return !lockedTierGroup.activeSelf; }
    }

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        gaugeParticlesMain = gaugeParticles.main;
    }

    void OnEnable()
    {
        // The pulse runs only on unlocked posts and is stopped again on disable.
        if (IsUnlocked)
        {
            gaugeScalePulse.StartPulse();
        }
    }

    void OnDisable()
    {
        if (IsUnlocked)
        {
            gaugeScalePulse.StopPulse();
        }
    }

	#endregion

	#region Main functions

	/// <summary>
	/// Initializes the post with the current state: how many tiers are unlocked, what reward is, gauge progress, etc.
	/// </summary>
	public void Init(StorybookPostInfo postInfo, StorybookPostInfo prevPostInfo, Transform parent)
    {
        this.postInfo = postInfo;

        rect.SetParent(parent);
        rect.localScale = Vector3.one;

        // A post counts as unlocked when it or the previous post is unlocked; the reward
        // description below still needs this post's own flag.
        bool isUnlocked = postInfo.Unlocked || (prevPostInfo != null && prevPostInfo.Unlocked);

        unlockedTierGroup.SetActive(isUnlocked);
        lockedTierGroup.SetActive(!isUnlocked);

        cardElla.gameObject.SetActive(isUnlocked);
        ellaStatusText.text = postInfo.LocalizedEllaPost;

        // The previous tier supplies the gauge start, the shown tier supplies its end, and the
        // next tier supplies the next-tier icon and reward title; any of them may be null, which
        // the code below handles.
        SmcTier tierCurr = SmcManager.Instance.GetTierByIndex(postInfo.SmcIndex - 1);
        SmcTier tierCurrShow = SmcManager.Instance.GetTierByIndex(postInfo.SmcIndex);
        SmcTier tierNext = SmcManager.Instance.GetTierByIndex(postInfo.SmcIndex + 1);

        tierLikesCurr = tierCurr == null ? 0 : tierCurr.MaxScore;
        tierLikesNext = tierCurrShow == null ? 0 : tierCurrShow.MaxScore;
        // Example: a previous tier MaxScore of 100 and a shown tier of 300 give a span of 200.
        tierLikesDiff = Mathf.Max(tierLikesNext - tierLikesCurr, 0);

        if (tierCurrShow == null)
        {
            tierCurrentGroup.SetActive(false);
        }
        else
        {
            tierIconCurr.Init(tierCurrShow.TierSprite);
            tierTitleCurrText.text = tierCurrShow.NameLocal;
            tierLikesCurrText.text = tierLikesCurr.ToString();
        }

        if (tierNext == null)
        {
            tierNextGroup.SetActive(false);
        }
        else
        {
            tierIconNext.Init(tierNext.TierSprite);
            tierTitleNextText.text = tierNext.NameLocal;
            tierLikesNextText.text = tierLikesNext.ToString();
        }

        gaugeVal = 0f;
        // With that span, score 400 fills the gauge and shows 300, and score 250 gives (250 - 100)
        // / 200 = 0.75 and shows 250. Score 50 leaves the gauge at 0 and likesText untouched. The
        // middle branch runs only when tierLikesCurr <= score < tierLikesNext, so the divisor is
        // positive there.
        if (SmcManager.Instance.SmcScore >= tierLikesNext)
        {
            gaugeVal = 1f;
            likesText.text = tierLikesNext.ToString();
        }
        else if (SmcManager.Instance.SmcScore >= tierLikesCurr)
        {
            gaugeVal = (float)(SmcManager.Instance.SmcScore - tierLikesCurr) / (float)tierLikesDiff;
            likesText.text = SmcManager.Instance.SmcScore.ToString();
        }

        SetLikesGauge(gaugeVal);

        if (tierCurrShow != null)
        {
            rewardImage.sprite = tierCurrShow.RewardSprite;
            rewardDescriptionText.text = postInfo.Unlocked ? tierCurrShow.DescriptionLocal : string.Empty;
        }

        // Store the reward group's initial position for further load animation.
        rewardGroupInitialPos = rewardGroup.transform.position;

        // If the post wasn't unlocked yet, show reward locked group.
        rewardLockedGroup.gameObject.SetActive(!postInfo.Unlocked);
        
        // Update next tier title.
        if (tierNext != null)
        {
            rewardTierTitleText.text = tierNext.NameLocal;
        }

        // Disable reward for the last post.
        bool hasReward = isUnlocked && postInfo.SmcIndex < SmcManager.Instance.SmcSettings.SmcTiers.Count-1;
        // Example: with 5 tiers, posts at SmcIndex 0 to 3 show a reward and SmcIndex 4 does not.
        rewardGroup.gameObject.SetActive(hasReward);

        rewardUnlockVfx.SetActive(false);
    }

    /// <summary>
    /// Plays post load animation: increases likes count, if [value] param is != -1, uses it as backup value
    /// </summary>
    public void AnimateUnlocking(Action onComplete, float startValue = -1)
    {
        // A negative startValue means the current score is used. Either way it is shifted to count
        // from tierLikesCurr, so score 250 with a previous tier of 100 starts at 150 of 200.
        if (startValue < 0)
        {
            startValue = SmcManager.Instance.SmcScore;
        }

        startValue -= tierLikesCurr;

        StartCoroutine(UnlockingCoroutine(onComplete, startValue));
    }

    private IEnumerator UnlockingCoroutine(Action onComplete, float startValue)
    {
        // With a zero span the coroutine ends at once and onComplete is not invoked.
        if (tierLikesDiff == 0)
            yield break;

        rewardLockedGroup.gameObject.SetActive(true);

        // Fills at half the span per second, so going from 150 to 200 takes 0.5 seconds.
        yield return StartCoroutine(LikesGaugeCoroutine(startValue, tierLikesDiff, tierLikesDiff / 2f));

        // After the gauge: a 0.5 s pause, VFX on and lock hidden, 0.5 s, VFX off, 0.3 s, then
        // onComplete.
        yield return new WaitForSeconds(0.5f);
        rewardUnlockVfx.SetActive(true);

        rewardLockedGroup.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.5f);
        rewardUnlockVfx.SetActive(false);

        yield return new WaitForSeconds(0.3f);
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Updates the gauge pointer's position.
    /// </summary>
    private void SetLikesGauge(float value)
    {
        if (value > 1f)
        {
            value = 1f;
        }

        gaugeFill.fillAmount = value;

        // The knob moves linearly between the start and end markers, and likesHolder gets the same
        // position.
        Vector3 gaugePos = gaugeKnobStartPoint.localPosition + value * (gaugeKnobEndPoint.localPosition - gaugeKnobStartPoint.localPosition);

        // Set new position of gauge knob
        gaugeKnob.localPosition = likesHolder.localPosition = gaugePos;

        // The module was cached in Awake; setting startSpeed on it changes the live particle
        // system.
        gaugeParticlesMain.startSpeed = Mathf.Lerp(minGaugeParticlesSpeed, maxGaugeParticlesSpeed, value);
        
        gaugeScalePulse.PulseTo = Mathf.Lerp(minGaugeScalePulseValue, maxGaugeScalePulseValue, value);
        gaugeScalePulse.Speed = Mathf.Lerp(minGaugeScalePulseSpeed, maxGaugeScalePulseSpeed, value);
    }

    private IEnumerator LikesGaugeCoroutine(float likesStart, float likesEnd, float fillSpeed)
    {
        // Each frame then adds fillSpeed per second, stops exactly at likesEnd and shows
        // tierLikesCurr + likes. If likesStart is already at or above likesEnd, only this first
        // update happens.
        gaugeVal = likesStart / likesEnd;

        SetLikesGauge(gaugeVal);
        float likes = likesStart;

        while (likes < likesEnd)
        {
            likes += fillSpeed * Time.deltaTime;

            if (likes > likesEnd)
            {
                likes = likesEnd;
            }

            gaugeVal = likes / tierLikesDiff;
            likesText.text = ((int)(tierLikesCurr + likes)).ToString();
            SetLikesGauge(gaugeVal);

            yield return null;
        }
    }
    #endregion

    #region Util

    public void OnSelected()
    {
        if (IsLocked()) return;

        // Uses postInfo's own unlock flag, not IsUnlocked.
        gaugeFill.fillAmount = gaugeVal;
    }

    public void AnimateLikesFromStartToCurrent()
    {
        if (tierLikesDiff == 0) return;
        
        // fillSpeed equals the distance, so this takes one second; with score 250 and tiers 100 to
        // 300, the gauge ends at 0.75.
        float to = SmcManager.Instance.SmcScore - tierLikesCurr;

        if (to <= 0) return;

        StartCoroutine(LikesGaugeCoroutine(0f, to, to));
    }

    public void AnimateLikesFromStartToEnd()
    {
        if (tierLikesDiff == 0) return;
        
        // Fills from empty to full in one second.
        StartCoroutine(LikesGaugeCoroutine(0f, tierLikesDiff, tierLikesDiff));
    }

    public bool IsLocked()
    {
        return !postInfo.Unlocked;
    }

	#endregion
}
