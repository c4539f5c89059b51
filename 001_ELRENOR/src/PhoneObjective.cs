using System.Collections;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

/// <summary>
/// Base of the phone objectives. After the start of shift the phone rings now and then: a warning
/// balloon shows for warningBalloonDuration ms and, while it shows, the hero can work on the phone.
/// Each work done counts a step; the objective succeeds once Steps steps are done. Times are in
/// milliseconds of level time.
/// </summary>
public abstract class PhoneObjective : BaseObjective
{
    /// <summary>
    /// Set by the new phone upgrade: the ringing phone shows the new model.
    /// </summary>
    public static bool IsPhoneEv2Buyed;

    [Header("Phone Objective")]
    [SerializeField, AnchorRef(iconName = "balloon")]
    public AnchorReference balloonPoint;
    [SerializeField, AnchorRef(iconName = "balloon")]
    public AnchorReference DialogBalloonPoint;
    [SerializeField, AnchorRef(iconName = "Smc gauge")]
    public AnchorReference gaugePoint;

    [SerializeField] protected ObjectiveBallon BalloonPrefab;
    [SerializeField] protected Transform canvas;
    [SerializeField] protected StationParameters phoneStationParameters;
    [SerializeField] private GameObject[] objectsToHideWhileWorking;
    [SerializeField] private GameObject ringingPhone;
    [SerializeField] private GameObject ringingPhoneEv2;

    [SerializeField] protected int startDelay = 1000;
    [SerializeField] protected int warningBalloonAppearDelay = 5000;
    [SerializeField] protected int warningBalloonDuration = 5000;
    [SerializeField] protected int pickUpPhoneDelay = 1000;

    /// <summary>
    /// Pulls the balloon toward the camera so it draws in front of the canvas.
    /// </summary>
    protected float zFix = -10f;

    protected readonly PausableWaitForLevelTime Wait = new PausableWaitForLevelTime();

    protected ObjectiveBallon balloon;
    protected bool Initialized;
    protected int Steps;
    /// <summary>
    /// Number of steps done.
    /// </summary>
    protected int currentState;
    protected bool CanHeroWorkOn;
    /// <summary>
    /// Stops the balloon loop.
    /// </summary>
    protected bool stopCoroutine;
    private int balloonLoop;

    /// <summary>
    /// The step being played, from 1.
    /// </summary>
    public int CurrentStep
    {
        get { return currentState + 1; }
        set { currentState = value - 1; }
    }

    protected override void OnEnable()
    {
        GameEventSystem.Events.startOfShift.AddListener(StartOfShift, this);
        base.OnEnable();
    }

    protected virtual void StartOfShift(LevelComposition levelCompo)
    {
        StopAllCoroutines();
        StartCoroutine(DelayedStart());
    }

    protected IEnumerator DelayedStart()
    {
        Initialize();
        stopCoroutine = false;
        CanHeroWorkOn = false;
        SetPhone(false);
        yield return Wait.Set(LevelScheduler.levelTime + startDelay);
        yield return BalloonAppearLoop(warningBalloonAppearDelay);
    }

    /// <summary>
    /// Rings after delay, then every warningBalloonAppearDelay until the hero takes the call. A
    /// newer loop replaces a running one.
    /// </summary>
    protected IEnumerator BalloonAppearLoop(int delay)
    {
        int loop = ++balloonLoop;
        PausableWaitForLevelTime wait = new PausableWaitForLevelTime();
        while (!stopCoroutine && loop == balloonLoop)
        {
            yield return wait.Set(LevelScheduler.levelTime + delay);
            if (stopCoroutine || loop != balloonLoop)
            {
                yield break;
            }

            SetPhone(true);
            SetWarningBubble(true, warningBalloonDuration);
            yield return wait.Set(LevelScheduler.levelTime + warningBalloonDuration);

            // The hero took the call; Work goes on from here.
            if (!CanHeroWorkOn || loop != balloonLoop)
            {
                yield break;
            }

            SetWarningBubble(false);
            SetPhone(false);
            delay = warningBalloonAppearDelay;
        }
    }

    protected virtual void SetWarningBubble(bool show, int fillTime = 0)
    {
        // After the final step no new bubble is created.
        if (CurrentStep > Steps)
            return;

        if (show)
        {
            Vector3 position = new Vector3(balloonPoint.WorldPosition.x, balloonPoint.WorldPosition.y, canvas.transform.position.z + zFix);
            balloon = BalloonManager.CreateBalloonFromPrefab(BalloonPrefab, canvas, position, fillTime);
            balloon.InitWithObjective(this);
        }
        else
        {
            CloseBalloon();
        }

        CanHeroWorkOn = show;
    }

    protected void CloseBalloon()
    {
        if (balloon)
        {
            balloon.Close(false);
        }
        balloon = null;
    }

    protected void SetPhone(bool ringing)
    {
        if (ringingPhone)
        {
            ringingPhone.SetActive(ringing && !IsPhoneEv2Buyed);
        }
        if (ringingPhoneEv2)
        {
            ringingPhoneEv2.SetActive(ringing && IsPhoneEv2Buyed);
        }
    }

    protected void ShowObjects(bool show)
    {
        if (objectsToHideWhileWorking == null)
        {
            return;
        }
        foreach (GameObject go in objectsToHideWhileWorking)
        {
            go.SetActive(show);
        }
    }

    /// <summary>
    /// Waits a frame, so a step counted right after the start is shown.
    /// </summary>
    protected IEnumerator FillGauge()
    {
        yield return null;
        SetProgress(Steps > 0 ? Mathf.Clamp01((float)currentState / Steps) : 1f);
    }

    /// <summary>
    /// End of a phone mini-game: a success gives the event's SMC points and counts the step, then
    /// the phone rings again until every step is done.
    /// </summary>
    protected IEnumerator SnapgramFinishWork(bool success)
    {
        if (success)
        {
            GameEventSystem.Events.OnEventSmcScore.Invoke(this);
            StartCoroutine(FillGauge());
            CurrentStep++;
        }

        if (CurrentStep > Steps)
        {
            stopCoroutine = true;
            End(true);
            yield break;
        }

        stopCoroutine = false;
        yield return BalloonAppearLoop(warningBalloonAppearDelay);
    }

    public override void End(bool success)
    {
        stopCoroutine = true;
        CanHeroWorkOn = false;
        CloseBalloon();
        SetPhone(false);
        base.End(success);
    }

    public override bool CanHeroWorkOnButton(Hero hero)
    {
        return CanHeroWorkOn && !IsFinished;
    }

    public override void OnClicked()
    {
        if (!CanHeroWorkOn || IsFinished)
        {
            return;
        }
        GameEventSystem.Events.objectiveClicked.Invoke(this);
    }

    public override BaseParam[] CreateStateParams()
    {
        return new BaseParam[] { new WorkOnObjectiveStateParam(this) };
    }
}
