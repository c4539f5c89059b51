/*
 * Luggage porter customer kept as a static Instance. Clicking a luggage customer's service balloon
 * validates that order and sends Charlie through the luggage station to fetch the bag. After
 * GoToExit walks him to an exit, OnActionFinished drops the bag, and ToStartPosition waits the
 * station's absence time before returning him to the hero points. Busy is set in TakeLuggage and
 * cleared only in ToStartPosition, so new luggage clicks are ignored for the whole round trip.
 * charlieAfkState events report when he is idle and free.
 */
using ELRENOR;
using ELRENOR.Core;
using System.Collections;
using UnityEngine;

public class Charlie : Customer
{
    public static Charlie Instance;

    internal bool Busy;

    private bool goindToExit;
    private bool ready;
    private LuggageStation luggageStation;
    public SFX ReadySFX;

    /// <summary>
    /// Both static multipliers scale Speed; for example, a base of 2 with 1.5 and 1.2 gives 3.6.
    /// </summary>
    public static float BonusSpedMultiplyer = 1;
    public static float BonusSpedMultiplyer2 = 1;

    public override float Speed => base.Speed * BonusSpedMultiplyer * BonusSpedMultiplyer2;

    protected override void OnEnable()
    {
        Instance = this;
        base.OnEnable();
        ToIdle();
        using (GameEventSystem.Context(this))
        {
            var Events = GameEventSystem.Events;
            Events.serviceBalloonClicked.AddListener(OnServiceBalloonClicked);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (Instance != null)
        {
            Instance = null;
        }
        // This also drops a pending ToStartPosition, which is the only place Busy is reset.
        StopAllCoroutines();
    }

    private void Start()
    {
        luggageStation = LuggageStation.Instance;
        GameEventSystem.Events.charlieAfkState.Invoke(true);
    }

    public void OnServiceBalloonClicked(Customer theCustomer)
    {
        if (theCustomer.currentOrder == null)
        {
            return;
        }
        if (theCustomer.currentOrder.service is LuggageTreatment)
        {
            // A full luggage stack counts as a hero mistake at the customer's station, and the
            // order is left unvalidated.
            if (luggageStation.StackOverflow())
            {
                GameEventSystem.Events.heroMistake.Invoke(theCustomer.currentStation);
                return;
            }
            // While Busy, the click is ignored and the customer stays in the station's queue.
            if (!Busy)
            {
                // Copies the customer's luggageArrivePoint onto Charlie's character before the
                // fetch starts.
                Character.luggageArrivePoint = theCustomer.Character.luggageArrivePoint;
                TakeLuggage(theCustomer.Character.LuggageProp.id);
                GameEventSystem.Events.charlieAfkState.Invoke(false);
                theCustomer.mood.IncreaseMood(CustomerMood.MoodSource.Station, 1);
                theCustomer.CheckServiceMood();
                theCustomer.ValidateCurrentOrder();
                LuggageStation.Instance.queueForOnCharlieClickAction.Remove(theCustomer);
                LuggageStation.Instance.SetPointable(false);
                Hero.Instance.IncreaseServiceChainCombo();
            }
        }
    }

    public void TakeLuggage(string id)
    {
        if (Busy)
        {
            return;
        }
        Busy = true;
        luggageStation.CharlieGoToLuggage(this, id);
    }

    public IEnumerator GoToExit()
    {
        yield return new WaitForEndOfFrame();
        goindToExit = true;
        MoveToParam param = new MoveToParam(CustomerSpawner.Instance.exitPoints);
        MoveTo(param);
        ParamForState<IdleState> idleParam = new ParamForState<IdleState>();
        EnqueueStateParam(idleParam);
    }

    public override void OnActionFinished()
    {
        base.OnActionFinished();
        if (goindToExit)
        {
            luggageStation.RemoveFromLuggageList(Character.LuggageProp);
            Character.DropProp(Vector3.zero, true);
            goindToExit = false;
            StartCoroutine(ToStartPosition());
        }
        // No AFK signal follows the exit trip, because Busy stays true until ToStartPosition
        // finishes waiting.
        if (_machine.currentState is IdleState && !Busy)
        {
            GameEventSystem.Events.charlieAfkState.Invoke(true);
        }
    }

    public IEnumerator ToStartPosition()
    {
        yield return new WaitForMilliseconds(luggageStation.Params.CharlieAbsenceTime);
        Busy = false;
        // Anything still queued is cleared before the walk back to the hero points.
        ClearStateQueue();
        MoveToParam heroPoinToParam = new MoveToParam(luggageStation.heroPoints);
        MoveTo(heroPoinToParam);
        ParamForState<IdleState> idleParam = new ParamForState<IdleState>();
        EnqueueStateParam(idleParam);
    }
}
