/*
 * Chooses the customer's facial expression and animator angriness from the mood held by a
 * CustomerMood. Init takes the customer from that component and subscribes to the mood, selection
 * and deselection events. Each handler ignores events for other customers, maps the ratio of
 * filled hearts to a face through thresholds from GameParameters, and sets angriness to 0, 1 or 2.
 * For a customer of SmcType A, the first drop into the angry band also starts a one-time coroutine
 * that plays a tweet animation with a phone prop and a balloon.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CustomerMoodExpression : ELRENORMono
{
    [NotNull("Please assign the Customer Mood.")]
    [SerializeField]
    protected CustomerMood customerMood = null;
    protected Customer customer = null;

    [SerializeField]
    [Header("Expressions")]
    [Tooltip("Face expressed when the CustomerMood reaches 0 hearts.")]
    protected FacialExpression veryAngryFace;
    [SerializeField]
    [Tooltip("Face expressed when the Customer just lost 1 heart and his current mood is below 30% of his maxHearts.")]
    protected FacialExpression angryFace;
    [SerializeField]
    [Tooltip("Default face expression when the Customer arrives and when his current mood is between 30% and 70% of his maxHearts.")]
    protected FacialExpression neutralFace;
    [SerializeField]
    [Tooltip("Face expressed when the Customer just gained 1 heart and his current mood is above 70% of his maxHearts.")]
    protected FacialExpression happyFace;
    [SerializeField]
    [Tooltip("Face expressed when the CustomerMood reaches max hearts.")]
    protected FacialExpression veryHappyFace;

    public static int angrinessParamHash = Animator.StringToHash("angriness");
    /// <summary>
    /// Never cleared, so the tweet plays at most once per component.
    /// </summary>
    private bool isAngryTweetDone = false;

    /// <summary>
    /// The CustomerMood must already hold its customer; otherwise no face is set and no event is
    /// subscribed.
    /// </summary>
    public override IEnumerator Init()
    {
        customer = customerMood.GetCustomer();
        if (customer)
        {
            ApplyFacialExpressionToCustomer(neutralFace);
            customer.Character.AnimatorSetInt(angrinessParamHash, 0);

            GameEventSystem.Events.moodDecreased.AddListener(OnMoodDecreased, this);
            GameEventSystem.Events.moodIncreased.AddListener(OnMoodIncreased, this);

            // Selection and deselection reuse OnMoodDecreased to recompute the face from the
            // current mood.
            GameEventSystem.Events.customerSelected.AddListener(OnMoodDecreased, this);
            GameEventSystem.Events.customerDeselected.AddListener(OnMoodDecreased, this);
        }
        return base.Init();
    }

    void OnDisable()
    {
        GameEventSystem.Events.moodDecreased.RemoveListener(OnMoodDecreased);
        GameEventSystem.Events.moodIncreased.RemoveListener(OnMoodIncreased);
    }

    protected void OnMoodDecreased(Customer customer)
    {
        if (this.customer != customer)
        {
            return;
        }

        // Example: 1 filled heart of 5 gives 0.2, which is compared with angryMoodThreshold and
        // happyMoodThreshold. Dead is checked first, so the very angry face wins whatever the
        // ratio.
        float currMood = (float)customerMood.GetnumberOfFilledHearts();
        float currMoodRatio = currMood / (float)customerMood.GetMaxHearts();
        var guiparam = ScriptableObjectSingleton<GameParameters>.Instance;
        if (customerMood.IsDead())
        {
            ApplyFacialExpressionToCustomer(veryAngryFace);
        }
        else if (currMoodRatio <= guiparam.angryMoodThreshold)
        {
            ApplyFacialExpressionToCustomer(angryFace);
            customer.Character.AnimatorSetInt(angrinessParamHash, 1);

            // isAngryTweetDone is set as soon as the coroutine starts, so further decreases
            // cannot start another one.
            if (customer.Parameters.SmcType == CustomerParameters.CharacterSmcType.A && isAngryTweetDone == false)
            {
                isAngryTweetDone = true;
                StartCoroutine(TweetProcess());
            }
        }
        else if (currMoodRatio > guiparam.angryMoodThreshold && currMoodRatio < guiparam.happyMoodThreshold)
        {
            ApplyFacialExpressionToCustomer(neutralFace);
            customer.Character.AnimatorSetInt(angrinessParamHash, 1);
        }
        else if (currMoodRatio >= guiparam.happyMoodThreshold)
        {
            ApplyFacialExpressionToCustomer(happyFace);
            customer.Character.AnimatorSetInt(angrinessParamHash, 0);
        }
        // With no full heart left and the hand not raised, angriness 2 overrides the value set
        // above and the face is cleared.
        if (customerMood.GetNumberOfFullHearts() == 0)
        {
            if (!customer.handUp)
            {
                customer.Character.AnimatorSetInt(angrinessParamHash, 2);
                customer.Character.ClearCurrentFacialExpression();
            }
        }
    }

    /// <summary>
    /// Waits 1000 level-time units, then polls layer 0 each frame until its full path hash matches
    /// a fixed value. After that it shows the balloon and phone for 5000 more before closing and
    /// dropping them.
    /// </summary>
    IEnumerator TweetProcess()
    {
        customer.Character.AnimatorSetBool("angryTweet", true);
        yield return new WaitForDurationInLevel(1 * 1000);

        Animator customerAnimator = customer.Character.GetAnimator();
        int customerAnimatorCurrState = customerAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;
        int neededAnimatorState = -1695943162;

        while (customerAnimatorCurrState != neededAnimatorState)
        {
            customerAnimatorCurrState = customerAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;
            yield return null;
        }

        TweetBalloon tweetBalloon = customer.CreateTweetBallon(Singleton<BalloonManager>.Instance.Parameters.pointers[0], "#waiting !", string.Empty, null);
        AnimationPropsSettings settings = CreatePhoneProp();
        settings.pickupExistingOne = false;
        customer.Character.AddProp(settings);
        yield return new WaitForDurationInLevel(5 * 1000);

        tweetBalloon.Close(false);

        customer.Character.AnimatorSetBool("angryTweet", false);
        isAngryTweetDone = true;
        customer.Character.DropProp(Vector3.zero, true);
    }

    /// <summary>
    /// Builds settings for a right-hand prop from GameParameters.CustomerTweetProp at unit scale,
    /// not kept in the scene after release.
    /// </summary>
    private AnimationPropsSettings CreatePhoneProp()
    {
        AnimationPropsSettings animSetting = new AnimationPropsSettings()
        {
            propPrefab = ScriptableObjectSingleton<GameParameters>.Instance.CustomerTweetProp,
            keepInSceneAfterRelease = false,
            propScale = Vector3.one,
            rightHand = true,
            pickupExistingOne = true
        };

        return animSetting;
    }

    /// <summary>
    /// Unlike OnMoodDecreased, a ratio at or below angryMoodThreshold leaves the face and angriness
    /// as they were; exactly maxHearts filled hearts shows the very happy face.
    /// </summary>
    protected void OnMoodIncreased(Customer customer)
    {
        if (this.customer != customer)
        {
            return;
        }

        int currMood = customerMood.GetnumberOfFilledHearts();
        float currMoodRatio = (float)currMood / (float)customerMood.GetMaxHearts();

        if(currMood == customerMood.GetMaxHearts())
        {
            ApplyFacialExpressionToCustomer(veryHappyFace);
            customer.Character.AnimatorSetInt(angrinessParamHash, 0);
        }
        else if (currMoodRatio >= ScriptableObjectSingleton<GameParameters>.Instance.happyMoodThreshold)
        {
            ApplyFacialExpressionToCustomer(happyFace);
            customer.Character.AnimatorSetInt(angrinessParamHash, 0);
        }
        else if(currMoodRatio > ScriptableObjectSingleton<GameParameters>.Instance.angryMoodThreshold && currMoodRatio < ScriptableObjectSingleton<GameParameters>.Instance.happyMoodThreshold)
        {
            ApplyFacialExpressionToCustomer(neutralFace);
            customer.Character.AnimatorSetInt(angrinessParamHash, 0);
        }
    }

    /// <summary>
    /// Relies on customer having been set in Init.
    /// </summary>
    protected void ApplyFacialExpressionToCustomer(FacialExpression facialExpression)
    {
        customer.Character.BlendInFacialExpressionSettings(facialExpression.settings);
    }
}
