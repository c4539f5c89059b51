/*
 * A flower that keeps asking for attention with a timed balloon. At shift start, and after each
 * timeout, click or finished work, a coroutine waits popupAppearanceDelay of level time, unblocks
 * the button and opens a balloon that fills over fillDuration. If the balloon times out, it closes
 * and the wait starts again. A click in time announces the product click and closes the balloon,
 * and finished work adds points and a heart effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;

public class Flower : ProductButton
{
    [SerializeField] private int popupAppearanceDelay;
    [SerializeField] private int fillDuration;
    [SerializeField] private int points;

    [SerializeField] private ObjectiveBallon balloonPrefab;
    [SerializeField] private Transform canvas;

    [AnchorRef(iconName = "balloon")]
    [SerializeField]
    public AnchorReference balloonPoint;

    private bool blocked;
    private ObjectiveBallon balloon;

    private Coroutine closeRoutine;
    /// <summary>
    /// Added to the canvas z, so a canvas at z 0 gives the balloon z -10.
    /// </summary>
    private float zFix = -10f;

    protected override void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;

            events.startOfShift.AddListener(StartOfShift);
            events.heroArrivedAtDestination.AddListener(OnHeroArrivedAtDestination);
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

        }
    }

    public override void OnClicked()
    {
        if (blocked)
        {
            // Clicking while no balloon is open counts as a hero mistake.
            GameEventSystem.Events.heroMistake.Invoke(this);
            ErrorBlink();
            return;
        }

        GameEventSystem.Events.productClicked.Invoke(this);
        // Cancelling the timeout first stops its callback from closing the balloon again and
        // starting a second popup wait.
        StopCoroutine(closeRoutine);
        SetBalloon(false, 0);
        blocked = true;
    }

    protected void SetBalloon(bool open, int fillTime = 0)
    {
        if (open)
        {
            balloon = Instantiate(balloonPrefab, canvas);
            balloon.gameObject.SetActive(true);
            balloon.transform.position = new Vector3(balloonPoint.WorldPosition.x, balloonPoint.WorldPosition.y, canvas.transform.position.z + zFix);
            balloon.InitFillAnimation(fillTime);

            // The handle is kept so a click can cancel this timeout before it restarts the cycle.
            closeRoutine = CustomInvoke.Invoke(this, () =>
            {
                balloon.Close(false);
                blocked = true;
                StartCoroutine(PopupEnabliing());
            }, fillTime);
        }
        else
        {
            balloon.Close(false);
            blocked = true;
        }
    }

    protected override void OnWorkFinished(GameButton theItemButton)
    {
        if (theItemButton != this) return;

        AutoSingleton<ScoreSystem>.Instance.IncreaseScore(points);
        VFXManager.Instance.PopHeartFromGameButtoToScore(this);
        // The next balloon appears popupAppearanceDelay after the work ends.
        StartCoroutine(PopupEnabliing());
        blocked = true;
    }
}
