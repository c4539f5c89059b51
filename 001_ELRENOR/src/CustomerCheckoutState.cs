/*
 * Runs a customer's turn in the checkout queue. On entry the customer first looks for free spots
 * ahead of its own. If it finds one, it frees its old spot, reserves the new one, queues a fresh
 * checkout param for that spot and switches to moving, so this state begins again at the new spot.
 * Once no forward spot is free, it shows the station balloon and starts the mood timer, and only
 * the customer at the front listens for the hero's workFinished event. That event pops the
 * customer's hearts one by one before Leave sends it out happy; update sends it out angry once
 * mood.IsDead reports true.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;

public class CustomerCheckoutState : CharacterState
{
	protected CustomerCheckoutParam myParams;
	protected Customer _customer;

	public CustomerCheckoutState()
	{}

	public override void begin()
	{ 
        base.begin();

		myParams = baseParam as CustomerCheckoutParam;

		_customer = _context as Customer;

		// A context that is not a Customer finishes its action at once so the machine can move on,
		// and no spot or listener is touched.
		if (_customer == null)
        {
			Debug.LogError("Entering the Customer State 'CustomerCheckoutState' not as a Customer.");
			_context.OnActionFinished();
			return;
		}

        // Example: with spots A→B→C where B is free and C is taken, a customer on A gets B; the
        // walk stops at the first occupied spot or at the front.
        CheckoutStation.Spot betterSpot = GetBetterSpot(myParams.spot);

        // Get better Spot
        if (betterSpot != myParams.spot)
        {
            MoveToNextSpot(betterSpot);

            return;
        }

        _customer.CreateStationBalloon(CheckoutStation.Instance.parameters);

        _customer.mood.SetStateToBeforeMoodDropping(CheckoutStation.Instance.parameters.beforeCustomerMoodDroppingDuration, CheckoutStation.Instance.parameters.customerMoodDroppingDuration);

        if (myParams.spot.nextSpot == null)// check if customer has hero in front of him
        {
            // The listener is bound to this state and removed both in end and in Leave, so a
            // customer that has already left never reacts to a later checkout.
            GameEventSystem.Events.workFinished.AddListener(OnHeroFinishedWorking, this);
        }
    }

    private void UnregisterEvents()
    {
        GameEventSystem.Events.workFinished.RemoveListener(OnHeroFinishedWorking);
    }

	public override void end()
	{
        base.end();

        UnregisterEvents();
    }

    public override void OnDeselected() { }

    public override void OnSelected() { }

    /// <summary>
    /// Recursively follows nextSpot links while they are free, returning the last free spot
    /// reached, or the current spot when the one ahead is missing or taken.
    /// </summary>
    protected CheckoutStation.Spot GetBetterSpot(CheckoutStation.Spot currentSpot)
    {
        if (currentSpot.nextSpot == null)
            return currentSpot;

        if (currentSpot.nextSpot.IsFree() == false)
            return currentSpot;

        return GetBetterSpot(currentSpot.nextSpot);
    }

    public void MoveToNextSpot(CheckoutStation.Spot spot)
    {
        // Freeing before reserving keeps the customer holding a single spot, and the queued param
        // makes the machine re-enter checkout at the new spot once the move ends.
        myParams.spot.FreeSpot();
        spot.ReserveSpot(_customer);
        CustomerCheckoutParam customerCheckoutState = new CustomerCheckoutParam(spot);
        _context.EnqueueStateParam(customerCheckoutState);

        MoveToParam moveToState = new MoveToParam(CheckoutStation.Instance);
        _machine.changeState(moveToState);
    }

    IEnumerator CheckoutCoroutine()
    {
        // Total hearts set how many customerHeartCheckedout events fire, each followed by
        // oneHeartCheckoutDuration, so 3 hearts mean three waits before Leave(false).
        int heartsToPop = _customer.mood.GetTotalHearts();
        // play sound
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.heartFliesToGUISFX, ScriptableObjectSingleton<GameParameters>.Instance.scoreAMG);

        for (int i = 0; i < heartsToPop; i++)
        {
            GameEventSystem.Events.customerHeartCheckedout.Invoke(_customer);
            yield return new WaitForDurationInLevel(ScriptableObjectSingleton<GameParameters>.Instance.oneHeartCheckoutDuration);
        }

        Leave(false);
    }

    private void OnHeroFinishedWorking(GameButton button)
    {
        // workFinished is raised for any button; only a finish at the checkout station starts this
        // customer's checkout.
        CheckoutStation station = button as CheckoutStation;
        if (station == null)
            return;

        // Mood is frozen before the heart countdown reads the total.
        _customer.mood.FreezeMood();
        StartCoroutine(CheckoutCoroutine());

    }

    public override void update(float deltaTime)
    {
        if (_customer.mood.IsDead())
        {
            Leave(true);
        }
    }

    protected void Leave(bool isAngry)
    {
        // Clearing the queue drops pending states so the exit move comes next, and freeing the
        // spot lets the customers behind move up.
        _context.ClearStateQueue();
        UnregisterEvents();
        myParams.spot.FreeSpot();

        // The happy path raises customerCheckout, which the hero's checkout state listens to in
        // order to count its combo and accept the next customer.
        if (isAngry) 
            GameEventSystem.Events.customerLeavesCheckout.Invoke(_customer);
        else
            GameEventSystem.Events.customerCheckout.Invoke(_customer);

        // The angry flag is passed to GetFarthestExitPoint, so angry and happy customers may get
        // different exits.
        MoveToParam moveParam = new MoveToParam(new NavmeshPoint(CustomerSpawner.GetFarthestExitPoint(_context, isAngry), NavmeshPoint.SpaceParam.WorldSpace));
        _machine.changeState(moveParam);
    }
}
