/*
 * A customer bound to a home spawn station that is recycled instead of leaving. OnSpawn makes it
 * available and registers it with the manager, which later passes it an order list through
 * SetOrderList. Validating an order sends it home if it was served at another station, or
 * otherwise starts the next order or checkout. When its mood dies while asking, when all hearts
 * check out, or when its queue empties after an action, it clears its hearts and mood, raises the
 * exit event and returns to the available state. Hover highlighting applies only while it is in
 * one of the station states.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ELRENOR;
using ELRENOR.Core;
using Prime31.StateKit;
using UnityEngine;

public class PersistentCustomer : Customer
{
    [HideInInspector] public PersistentCustomerSpawnStation SpawnStation;

    /// <summary>
    /// The base OnEnable is not called. The seven states and the event listeners are registered
    /// here, with this object as the listener owner.
    /// </summary>
    protected override void OnEnable()
    {
        EnableTick();

        _machine = new SKStateMachine<CharacterBehaviour>(this, null);

        _machine.addState(new AskForServiceState());
        _machine.addState(new PersistentAvailableState());
        _machine.addState(new PersistentCustomerCheckoutState());
        _machine.addState(new SelfTreatmentState());
        _machine.addState(new CustomerMoveToState());
        _machine.addState(new AskForStationState());
        _machine.addState(new PersistentBackToStationState());
        
        _stateQueue = new Queue<BaseParam>();
        
        Character.onUpdateAnimationParameters += UpdateAnimatorParameters;

        GameEventSystem.Events.customerBecomesGolden.AddListener(OnBecomesGolden, this);
        GameEventSystem.Events.moodIncreased.AddListener(OnMoodIncreased, this);
        GameEventSystem.Events.moodDecreased.AddListener(OnMoodDecreased, this);

        materialControlers = gameObject.GetComponentsInChildren<SimpleInstancedMaterialControl>();
    }

    bool IsOnStation() => _machine.currentState is AskForServiceState ||
                         _machine.currentState is PersistentAvailableState ||
                         _machine.currentState is PersistentCustomerCheckoutState;

    /// <summary>
    /// The mood UI is initialised for the new parameters before the first order state is entered.
    /// </summary>
    public void SetOrderList(CustomerParameters p_parameters)
    {
        SetParameters(p_parameters);
        moodUI.InitForCurrentMood();

        var state = GetCurrentOrderParam();

        _machine.changeState(state);
    }

    protected override void FulfillRequirement()
    {}


    public void MakeAvailable()
    {
        var state = new PersistentAvailableParam
        {
	        SpawnStation = SpawnStation
	    };
        _machine.changeState(state);

		// The order index is reset after the state change, so the next order list starts again at
		// 0.
		currentOrderIndex = 0;
    }

    public bool IsAvailable()
    {
        return _machine.currentState is PersistentAvailableState;
    }

    public void OnSpawn()
    {
        MakeAvailable();
        Singleton<PersistentCustomerManager>.Instance.RegisterCustomer(SpawnStation, this);
    }

    public override void ValidateCurrentOrder(float delay = 0f)
    {
        Character.CloseBalloon();

        // When served at another station, the customer frees that station and walks to the home
        // station's first customer point. The queued back-to-station step is entered after the
        // walk.
        if (currentStation != SpawnStation)
        {
            currentStation.FreeStation();
            
            var moveToParam = new MoveToParam(SpawnStation.customerPoints[0]);
            _machine.changeState(moveToParam);

            _stateQueue.Enqueue(new PersistentBackToStationParam());
            return;
        }

        // When GetNextOrder returns an order, the state for the current order is entered; a null
        // result leads to checkout.
        if (GetNextOrder() != null)
        {
	        var param = GetCurrentOrderParam();
	        _machine.changeState(param);
	    }
        else
        {
            var param = new PersistentCustomerCheckoutParam();
            _machine.changeState(param);
        }
    }

    protected override void OnEmptyQueueAfterActionFinished() {
		ResetHeartsAndMakeAvailable();
	}

    public override void OnMoodDeadWhileAsking(bool nearestExitPoint = false, bool ignoreLanguage = false)
    {

        Character.CloseBalloon();

        // At another station the customer frees it, is linked back to its home station and walks
        // there; the empty queue on arrival resets the hearts and makes it available.
        if (currentStation != null && currentStation != SpawnStation)
        {
            currentStation.FreeStation();
            SpawnStation.LinkPersistentCustomer(this);

            var moveToParam = new MoveToParam(SpawnStation.customerPoints[0]);
            _machine.changeState(moveToParam);
            return;
        }

        // This runs at the home station or when there is no current station.
        ResetHeartsAndMakeAvailable();


    }

    public void OnAllHeartsCheckedOut()
    {
        ResetHeartsAndMakeAvailable();
        GameEventSystem.Events.customerCheckout.Invoke(this);
    }
    
    /// <summary>
    /// Hearts and mood are cleared before customerExit is raised, and MakeAvailable runs last, so
    /// listeners see a reset customer that has not yet been made available.
    /// </summary>
    void ResetHeartsAndMakeAvailable()
    {
        moodUI.RemoveAllHearts();
        mood.Reset();
        
        GameEventSystem.Events.customerExit.Invoke(this);
            
        MakeAvailable();
    }

    /// <summary>
    /// GameParameters is read before the station check. The emission fades in only while the
    /// customer is in a station state, and the loop runs from the last controller to the first.
    /// </summary>
    public void OnPointerEnter()
    {
        var parameters = ScriptableObjectSingleton<GameParameters>.Instance;

        if(!IsOnStation())
            return;
        
        var i = materialControlers.Length;

        while (--i >= 0)
        {
            materialControlers[i].FadeInEmission(parameters.materialHighlightEmission, parameters.materialHighlightFadeSpeed);
        }
    }

    public void OnPointerExit()
    {
        var parameters = ScriptableObjectSingleton<GameParameters>.Instance;

        if (!IsOnStation())
            return;
        
        var i = materialControlers.Length;

        while (--i >= 0)
        {
            materialControlers[i].FadeOutEmission(parameters.materialHighlightEmission, parameters.materialHighlightFadeSpeed);
        }
    }
}
