/*
 * Builds on PhoneObjective with a pet that appears alongside a warning balloon, can be worked on
 * by the hero, and then hides until its next appearance. StartOfShift puts the animator into its
 * hidden state and restarts the delayed-start coroutine from scratch. Work plays the entertaining
 * animation, refills the gauge, advances CurrentStep and restarts the balloon loop, or ends with
 * success once CurrentStep passes Steps. The petShown flag keeps show and hide triggers from being
 * sent twice in a row.
 */
using System.Collections;
using static ELRENOR.Localization;
using UnityEngine;

public class EntertainPetObjective : PhoneObjective
{
    [SerializeField]
    private Animator petAnimator;
    [SerializeField]
    private int defaultAppearancesCount = 4;
    [SerializeField]
    private string petEntertainingAnimationStateName = "Froggy_Happy";
    [SerializeField]
    private string petHiddenAnimationStateName = "Froggy_hidden";
    [SerializeField]
    private string petAnimationShowTrigger = "Show";
    [SerializeField]
    private string petAnimationHideTrigger = "Hide";

    private ServeObjectiveSettings objectiveSettings;
    private bool petShown = false;

    public override int MaxCount
    {
        get
        {
            return Steps;
        }
    }

    protected override void Initialize()
    {
        // Guarded so that the step target and state are set up only once, even if Initialize runs
        // again; the base call still runs every time.
        if (!Initialized)
        {
            Initialized = true;
            currentState = 0;
            objectiveSettings = ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel.ObjectiveSettings != null
                ? ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel.ObjectiveSettings as ServeObjectiveSettings
                : null;
            // ServeObjectiveSettings.ServesCount is used as the number of appearances, with
            // defaultAppearancesCount as the fallback.
            Steps = objectiveSettings ? objectiveSettings.ServesCount : defaultAppearancesCount;
        }

        base.Initialize();
    }

    protected override void StartOfShift(LevelComposition levelCompo)
    {
        petAnimator.Play(petHiddenAnimationStateName);
        // Stopping all coroutines first keeps the loops from a previous shift from running
        // alongside the new one.
        StopAllCoroutines();
        StartCoroutine(DelayedStart());
    }

    public override IEnumerator Work(CharacterBehaviour worker)
    {
        CloseBalloon();
        CanHeroWorkOn = false;
        petAnimator.Play(petEntertainingAnimationStateName);
        // workAnimation.duration is in milliseconds, hence the division by 1000.
        yield return new WaitForSeconds(workAnimation.duration /1000f );
        StartCoroutine( FillGauge() );
        CurrentStep++;
        stopCoroutine = false;
        SetPet(false);
        // Once CurrentStep exceeds Steps the objective succeeds and no new balloon loop is
        // started.
        if (CurrentStep > Steps)
        {
            stopCoroutine = true;
            End( true );
            yield break;
        }

        StartCoroutine(BalloonAppearLoop( warningBalloonAppearDelay ));
    }

    protected override void SetWarningBubble( bool show, int fillTime = 0 )
    {
        // No balloon appears after the final step.
        if( CurrentStep > Steps )
            return;

        if( show)
        {
            Vector3 position = new Vector3(balloonPoint.WorldPosition.x, balloonPoint.WorldPosition.y, canvas.transform.position.z + zFix);
            balloon = BalloonManager.CreateBalloonFromPrefab( BalloonPrefab, canvas, position, fillTime );
        }
        else
        {
            CloseBalloon();
        }

        // The hero can work on the objective only while the balloon is up, and the pet shows or
        // hides together with it.
        CanHeroWorkOn = show;
        SetPet(show);
    }

    private void SetPet(bool show)
    {
        // Repeated calls are skipped so the animator never gets a second trigger for a state it is
        // already in.
        if(petShown == show)
            return;

        petShown = show;
        petAnimator.SetTrigger(show ? petAnimationShowTrigger : petAnimationHideTrigger);
    }
}
