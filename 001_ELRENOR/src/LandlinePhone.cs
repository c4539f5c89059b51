/*
 * A desk phone that rings in a loop. At shift start, and after each timeout or finished call, a
 * coroutine waits popupAppearanceDelay of level time, unblocks the button and opens a balloon that
 * closes itself after fillDuration. A click in time announces the product click, the hero's
 * arrival closes the balloon, and finished work gives smcPoints and raises the phone achievement
 * event. Either the level-finished or the end-of-shift event sets levelFinished, which stops all
 * balloon changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;

public class LandlinePhone : ProductButton
{
    [SerializeField] private int popupAppearanceDelay;
    [SerializeField] private int fillDuration;
    [SerializeField] private int smcPoints;

    [SerializeField] private ObjectiveBallon balloonPrefab;
    [SerializeField] private Transform canvas;

    [AnchorRef(iconName = "balloon")]
    [SerializeField]
    public AnchorReference balloonPoint;

    private bool blocked;
    private ObjectiveBallon balloon;

    private Coroutine closeRoutine;

    private bool levelFinished;

    protected override void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;

            events.startOfShift.AddListener(StartOfShift);
            events.heroArrivedAtDestination.AddListener(OnHeroArrivedAtDestination);
            events.levelFinished.AddListener(EndOfShift);
            events.endOfShift.AddListener(EndOfShift);
        }

        blocked = true;
        base.OnEnable();
    }

    private void StartOfShift(LevelComposition arg0)
    {
        StartCoroutine(PopupEnabliing());
    }

    private IEnumerator PopupEnabliing()
    {
        yield return new WaitForDurationInLevel(popupAppearanceDelay);
        blocked = false;
        SetBalloon(true, fillDuration);
    }

    private void OnHeroArrivedAtDestination(ICharacterDestination destination)
    {
        if (destination as GameButton == this)
        {
            SetBalloon(false, 0);
        }
    }

    public override void OnClicked()
    {
        if (blocked)
        {
            // Clicking while no balloon is open counts as a fake mistake.
            Hero.Instance.FakeMistake();
            ErrorBlink();
            return;
        }

        GameEventSystem.Events.productClicked.Invoke(this);
        // Stopping the timeout keeps the balloon open until the hero arrives and prevents a second
        // popup wait. OnWorkFinished restarts the cycle instead.
        StopCoroutine(closeRoutine);
        blocked = true;
    }

    protected void SetBalloon(bool open, int fillTime = 0)
    {
        // After the level ends, a pending popup coroutine still runs, but its open does nothing
        // here.
        if (levelFinished) return;

        if (open)
        {
            balloon = Instantiate(balloonPrefab, canvas);
            balloon.gameObject.SetActive(true);
            balloon.transform.position = new Vector3(balloonPoint.WorldPosition.x, balloonPoint.WorldPosition.y, canvas.transform.position.z);
            balloon.InitFillAnimation(fillTime);

            closeRoutine = CustomInvoke.Invoke(this, () =>
            {
                balloon.Close(false);
                StartCoroutine(PopupEnabliing());
                blocked = true;
            }, fillTime);
        }
        else
        {
            if (balloon != null)
            {
                balloon.Close(false);
            }
            blocked = true;
        }
    }

    /// <summary>
    /// Work is allowed only while blocked is set. A successful click sets it, and so does OnEnable
    /// before the first balloon opens.
    /// </summary>
    public override bool CanHeroWorkOnButton(Hero hero)
    {
        return blocked;
    }

    protected override void OnWorkFinished(GameButton theItemButton)
    {
        if (theItemButton != this) return;

        SmcManager.Instance.AnySMCScore(transform.position, smcPoints);
        // The next ring comes popupAppearanceDelay after the call is finished.
        StartCoroutine(PopupEnabliing());
        GameEventSystem.Events.officePhoneAchievement.Invoke();
        blocked = true;
    }

    private void EndOfShift()
    {
        levelFinished = true;
        if (balloon != null)
        {
            balloon.Close(false);
        }
    }
}
