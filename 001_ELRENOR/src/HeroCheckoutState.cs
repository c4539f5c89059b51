/*
 * Keeps the hero at the checkout station, serving the queue. When the front customer is ready, a
 * coroutine plays the checkout animation and raises workFinished. The customer's checkout state
 * answers by popping its hearts and leaving happy, and its customerCheckout event then clears
 * checkingOutSomeone and advances the combo. Between customers, update ends this state when more
 * states are queued or nobody is waiting, and otherwise starts the next checkout. The
 * checkingOutSomeone flag keeps update from starting a second checkout while one is in flight.
 */
using ELRENOR;

using System.Collections;
using UnityEngine;

public class HeroCheckoutState : CharacterState
{

    protected HeroCheckoutParam myParam;
    protected Hero _hero;

    protected CheckoutStation checkoutStation;

    protected bool checkingOutSomeone;

    /// <summary>
    /// The animator hashes are computed once and shared by every instance.
    /// </summary>
    protected static int checkoutAnimatorHash = Animator.StringToHash("checkout");
    protected static int leftRightAnimatorHash = Animator.StringToHash("leftRight");

    int checkoutCombo;

    public HeroCheckoutState()
    {
    }

    public override void begin()
    {
        base.begin();

        myParam = baseParam as HeroCheckoutParam;

        _hero = _context as Hero;

        checkoutStation = CheckoutStation.Instance;
        checkingOutSomeone = false;

        // These resets happen before the Hero check, so every entry starts with no checkout
        // running and a combo of zero.
        _context.Character.work = false;
        checkoutCombo = 0;

        if (_hero == null)
        {
            Debug.LogError("Entering the Hero State 'HeroCheckoutState' not as a Hero.");
            _context.OnActionFinished();
            return;
        }
        
        GameEventSystem.Events.customerCheckout.AddListener(OnCustomerCheckout, this);

        // A customer already waiting is served at once instead of on the next update.
        if (checkoutStation.FirstCustomerIsReadyToCheckout())
            CheckoutCustomer(checkoutStation.GetFirstCustomerInQueue());
    }

	public override void end()
	{
        base.end();

        UnregisterEvents();
	}

    private void UnregisterEvents()
    {
        GameEventSystem.Events.customerCheckout.RemoveListener(OnCustomerCheckout);
    }

    public override void OnDeselected() { }

    public override void OnSelected() { }

    public override void update(float deltaTime)
    {
        if (checkingOutSomeone)
            return;

        // With more than one state queued, the hero drops the checkout pose and finishes so the
        // queued work can run.
        if (_context.StateQueueCount() > 1)
        {
            _hero.Character.AnimatorSetBool(checkoutAnimatorHash, false);
            _context.OnActionFinished();
            return;
        }

        if (checkoutStation.ACustomerIsWaitingToCheckout() == false)
        {
            _hero.Character.AnimatorSetBool(checkoutAnimatorHash, false);
            _context.OnActionFinished();
            return;
        }

        if (checkoutStation.FirstCustomerIsReadyToCheckout())
            CheckoutCustomer(checkoutStation.GetFirstCustomerInQueue());
    }

    protected void CheckoutCustomer(Customer customer)
    {
        checkingOutSomeone = true;
        StartCoroutine(CheckoutCoroutine(customer.mood.GetNumberOfFullHearts()));
    }

    IEnumerator CheckoutCoroutine(int nbHearts)
    {
        // leftRight is 1 for a right-hand checkout and -1 for a left-hand one.
        _hero.Character.AnimatorSetFloat(leftRightAnimatorHash, checkoutStation.heroCheckoutWithRightHand ? 1f : -1f);
        _hero.Character.AnimatorSetBool(checkoutAnimatorHash, true);
        GameEventSystem.Events.workStarting.Invoke(checkoutStation);

        // A zero-length animation skips the wait, so workFinished fires in the same frame as
        // workStarting.
        if (checkoutStation.heroCheckoutAnimation.duration > 0)
        {
            yield return checkoutStation.heroCheckoutAnimation.PlayOn(Hero.Instance.Character);
        }

        GameEventSystem.Events.workFinished.Invoke(checkoutStation);
    }

    protected void OnCustomerCheckout(Customer customer)
    {
        // The combo counts every happy checkout since begin. Example: with
        // checkoutComboStartsOnClient at 3, the third and later checkouts raise checkoutComboEvent
        // with 3, 4 and so on. Angry leavers raise a different event and leave the combo
        // unchanged.
        checkoutCombo++;

        if (checkoutCombo >= ScriptableObjectSingleton<GameParameters>.Instance.checkoutComboStartsOnClient)
        {
            GameEventSystem.Events.checkoutComboEvent.Invoke(checkoutCombo);
        }

        checkingOutSomeone = false;
    }
}
