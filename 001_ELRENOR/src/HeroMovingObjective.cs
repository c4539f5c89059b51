/*
 * Keeps the hero moving: the gauge fills while the hero moves, drains while the hero stands still,
 * and the objective fails when it reaches empty. Movement start and stop events flip isHeroMoving.
 * Each stop also blocks updates for stayTime seconds through a coroutine, so a short pause costs
 * nothing. Updates stay blocked until StartOfShift, which derives the per-second rate from the
 * countdown duration.
 */
using System.Collections;
using UnityEngine;

public class HeroMovingObjective : BaseObjective
{
    [SerializeField]
    private int objectiveCountdownDuration;
    [SerializeField]
    private float stayTime = 2.0f;
    [SerializeField]
    private float fillUpSpeed = 1.0f;
    [SerializeField]
    private float dropSpeed = 1.0f;

    private bool isHeroMoving;
    private int _maxCount;
    private float fillAmount;
    private float fillSpeed;
    /// <summary>
    /// Stays true until the shift starts, so the gauge does not change before then.
    /// </summary>
    private bool blocked = true;
    private Coroutine heroStopCoroutine;
    
    protected override void OnEnable()
    {
        base.OnEnable();

        using (ELRENOR.GameEventSystem.Context(this))
        {
            ELRENOR.EventHolder events = ELRENOR.GameEventSystem.Events;

            events.heroStartsMoving.AddListener( OnHeroStartsMoving );
            events.heroStoppedMoving.AddListener( OnHeroStoppedMoving );
            events.startOfShift.AddListener( StartOfShift );
        }

        fillAmount = 1;
        isHeroMoving = false;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
    }

    public override int MaxCount
    {
        get
        {
            return _maxCount;
        }
    }

    void StartOfShift( LevelComposition levelCompo )
    {
        // Converts milliseconds to a per-second rate: 8000 gives 0.125, so at dropSpeed 1 a full
        // gauge empties after 8 seconds of standing still.
        fillSpeed = 1.0f / (objectiveCountdownDuration / 1000.0f);
        gauge.SetProgress( fillAmount );

        Initialize();

        blocked = false;
    }

    void Update()
    {
        if( !ShouldUpdate() )
            return;

        if (isHeroMoving)
        {
            fillAmount += fillSpeed * fillUpSpeed * Time.deltaTime;
            gauge.SetProgress(fillAmount);
        }
        else
        {
            // Failure is checked before the drain, so the objective ends on the frame after the
            // gauge reaches zero.
            if( fillAmount <= 0 )
            {
                End( false );
                return;
            }

            fillAmount -= fillSpeed * dropSpeed * Time.deltaTime;
            gauge.SetProgress(fillAmount);
        }
    }

    void OnHeroStartsMoving( ICharacterDestination e )
    {
        if( heroStopCoroutine != null )
        {
            // Cancels the pending grace period and unblocks at once, since the hero is moving
            // again.
            StopAllCoroutines();
            heroStopCoroutine = null;
            blocked = false;
        }

        isHeroMoving = true;
    }

    void OnHeroStoppedMoving( ICharacterDestination e )
    {
        if(heroStopCoroutine != null)
        {
            StopAllCoroutines();
            heroStopCoroutine = null;
        }

        // Each stop restarts the grace period, so the drain begins stayTime seconds after the most
        // recent stop.
        heroStopCoroutine = StartCoroutine(HeroStopCoroutine());

        // Updates stay blocked until the coroutine finishes, so standing still briefly does not
        // drain the gauge.
        blocked = true;
        isHeroMoving = false;
    }

    IEnumerator HeroStopCoroutine()
    {
        yield return new WaitForSeconds(stayTime);

        blocked = false;
    }
   
    protected override bool ShouldUpdate()
    {
        return IsFinished == false && blocked == false && base.ShouldUpdate();
    }

    public override void End(bool success)
    {
        base.End(success);

        if (success && progressEvents.Length > 0)
        {
            progressEvents[0].OnReachedPercentage.Invoke();
        }
    }
}
