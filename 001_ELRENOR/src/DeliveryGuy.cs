/*
 * Dummy customer that carries deliveries. At each shift start it binds to its DeliveryStation
 * through DeliveryManager and gets a single fake order built from the station parameters.
 * GoToDeliveryStation waits for avilable, walks to the station and reserves it. AskForServe then
 * raises a service request with the fake order, and ValidateCurrentOrder fulfils the delivery and
 * walks back to the start point. avilable is cleared when asking and set again only after
 * DeliveryGuyWaitingTime in SetReuseDelay, which paces repeat trips.
 */
using ELRENOR;
using ELRENOR.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeliveryGuy : Customer
{
    internal bool ReadyToGiveItems;

    [SerializeField] private Service fakeService;
    [SerializeField] private CustomerParameters customerParameters;

    private DeliveryStation deliveryStation;
    private bool avilable = true;

    private void Start()
    {
        using (GameEventSystem.Context(this))
        {
            var Events = GameEventSystem.Events;
            Events.startOfShift.AddListener(SetupPosition);
            Events.customerCheckout.AddListener(ExitForDeliveryGuy);
        }

        IsDummy = true;
    }

    private void SetupPosition(LevelComposition comp)
    {
        if (AutoSingleton<DeliveryManager>.Instance)
        {
            AutoSingleton<DeliveryManager>.Instance.SetupDeliveryGuy(this);
        }
        // parameters now references the serialized object, so the orderList replaced below is
        // replaced on that same object at every shift start.
        parameters = customerParameters;
        deliveryStation = DeliveryManager.Instance.GetStationByGuy(this);

        if (deliveryStation.IsMoneyStation())
        {
            // Set for money stations only; nothing here sets it back to false.
            IsMoneyDeliveryGuy = true;
        }

        CustomerParameters.Order fakeOrder = new CustomerParameters.Order(deliveryStation.Params, fakeService);
        parameters.orderList = new List<CustomerParameters.Order>();
        parameters.orderList.Add(fakeOrder);
        ToIdle();
        LinkParameters();
        Parameters.SmcType = CustomerParameters.CharacterSmcType.C;
    }

    public IEnumerator GoToDeliveryStation()
    {
        // Blocks until the reuse delay from the previous trip has elapsed.
        yield return new WaitUntil(() => avilable);
        Character.characterAnimator.SetBool("work",true);
        ClearStateQueue();
        MoveToParam param = new MoveToParam(deliveryStation);
        MoveTo(param);
        deliveryStation.ReserveStation(this);
    }

    public void AskForServe()
    {
        Character.characterAnimator.SetBool("work", false);
        ReadyToGiveItems = true;
        avilable = false;
        ClearStateQueue();

        // During a cinematic no request is queued, leaving ReadyToGiveItems true and avilable
        // false.
        if (CineDirectorController.CinePlaying) return;

        CustomerParameters.Order fakeOrder = new CustomerParameters.Order(deliveryStation.parameters, fakeService);
        AskForServiceParam param = new AskForServiceParam(fakeOrder);
        EnqueueStateParam(param);
        StartCoroutine(HintCoroutine());
    }

    private IEnumerator HintCoroutine()
    {
        yield return new WaitForMilliseconds(deliveryStation.Params.DeliveryGuyHintTime);
    }

    /// <summary>
    /// Fulfils the delivery immediately, closes the balloon, walks back to StartPoint to idle, then
    /// starts the reuse delay.
    /// </summary>
    public override void ValidateCurrentOrder(float delay = 0)
    {
        OnDeselected();
        ReadyToGiveItems = false;
        deliveryStation.FulfilDelivery();
        Character.CloseBalloon(false);
        ClearStateQueue();
        MoveToParam playerPointParam = new MoveToParam(deliveryStation.StartPoint);
        MoveTo(playerPointParam);
        ParamForState<IdleState> idleParam = new ParamForState<IdleState>();
        EnqueueStateParam(idleParam);
        StartCoroutine(SetReuseDelay());
    }

    /// <summary>
    /// Runs on every customer checkout but acts only for the last customer. It sends the guy home
    /// without fulfilling a delivery or starting the reuse delay.
    /// </summary>
    public void ExitForDeliveryGuy(Customer customer)
    {
        if (!LevelScheduler.Instance.IsLastCustomer())
        {
            return;
        }

        OnDeselected();
        ReadyToGiveItems = false;
        Character.CloseBalloon(false);
        ClearStateQueue();
        MoveToParam playerPointParam = new MoveToParam(deliveryStation.StartPoint);
        MoveTo(playerPointParam);
        ParamForState<IdleState> idleParam = new ParamForState<IdleState>();
        EnqueueStateParam(idleParam);
    }

    private IEnumerator SetReuseDelay()
    {
        yield return new WaitForMilliseconds(deliveryStation.Params.DeliveryGuyWaitingTime);
        avilable = true;
    }
}
