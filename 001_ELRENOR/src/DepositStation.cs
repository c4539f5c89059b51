/*
 * Spawns a deposit object for a customer at a station and moves it through its life. A hero
 * starting an interaction (after a delay) or the customer starting work spawns at most one deposit
 * per customer, using the first matching drop setting. The droppedObjects dictionary, keyed by
 * customer, is the state every later step reads. When work finishes the deposit slides to an
 * unspawn anchor and is hidden. When the customer starts moving it reappears and slides from a
 * respawn anchor to a pickup anchor. Pickup at the start or end of work, or the customer's exit,
 * hands it back and destroys it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

public class DepositStation : ELRENORMono
{
    [Serializable]
    public struct StationSettings
    {
        public Station station;
        public DespositSettings depositSettings;
    }
    
    [Header("Deposit"), SerializeField, AnchorRef(iconName = "basket_deposit", hideForward = true)]
    private AnchorReference depositPosition;
    [SerializeField, AnchorRef(iconName = "basket_despawn", hideForward = true)]
    private AnchorReference unspawnPosition;

    [SerializeField]
    private int gotoUnspawnTime = 500;
    
    /// <summary>
    /// While true, the deposit is hidden once work ends rather than left visible.
    /// </summary>
    private bool hideAfterWork = true;
    
    /// <summary>
    /// Checked in array order by CheckDrop; the first entry whose station and deposit settings
    /// match the customer wins, and its index picks the deposit anchor.
    /// </summary>
    [SerializeField]
    private StationSettings[] dropSettings;
    
    
    [Header("Respawn"), SerializeField, AnchorRef(iconName = "basket_spawn", hideForward = true)]
    private AnchorReference respawnPosition;
    
    [SerializeField]
    private Animator moveDespositAnimator;

    [SerializeField]
    private string startMovingTrigger = "start";
        
    [SerializeField]
    private string stopMovingTrigger = "stop";
    
    [SerializeField]
    private int heroDropBasketDelay = 1000;

    /// <summary>
    /// One wait object shared by every DoDrop coroutine; it is re-armed with Set just before each
    /// yield.
    /// </summary>
    private WaitForDurationInLevel WaitForBasket = new WaitForDurationInLevel(0);

    [Header("Pick up"), SerializeField, AnchorRef(iconName = "basket_pickup", hideForward = true)]
    private AnchorReference pickupPosition;
    
    /// <summary>
    /// When true, pickup runs when work starts, and only if no drop setting matched; otherwise it
    /// runs when work finishes.
    /// </summary>
    [SerializeField]
    private bool pickupAtStartOfWork;


    [SerializeField]
    private PickupSettings[] pickupSettings;
    
    private Dictionary<Customer, Deposit> droppedObjects;

    private void Awake()
    {
        using (GameEventSystem.Context(this))
        {
            var ev = GameEventSystem.Events;
            ev.customerStartedWork.AddListener(OnCustomerStartWorking);
            ev.heroStartedCustomerInteraction.AddListener(OnHeroStartedInteraction);
            ev.customerFinishedWork.AddListener(OnCustomerFinishedWorking);
            ev.customerStartedMoving.AddListener(OnCustomerStartMoving);
            ev.customerExit.AddListener(OnCustomerExit);
        }

        droppedObjects = new Dictionary<Customer, Deposit>();
    }

    private void OnCustomerExit(Customer customer)
    {
        if (customer)
        {
            RemoveBasket(customer);
        }
    }

    /// <summary>
    /// Acts on the first pickup setting whose station is the customer's order station, and only if
    /// the customer has a deposit. The setting's position i picks the anchors by modulo; for
    /// example, i = 3 with two pickup anchors uses anchor 1.
    /// </summary>
    private void OnCustomerStartMoving(Customer customer)
    {
        int i = 0;
        foreach (var setting in pickupSettings)
        {
            if (setting.station == customer.currentOrder.station && droppedObjects.TryGetValue(customer, out var deposit))
            {
                Vector3 start = respawnPosition[i % respawnPosition.Length].WorldPosition;
                Vector3 end = pickupPosition[i % pickupPosition.Length].WorldPosition;
                StartCoroutine(MoveFromSpawnToPickup(setting, deposit, start, end));
                break;
            }
            i++;
        }
    }

    private IEnumerator MoveFromSpawnToPickup(PickupSettings setting, Deposit deposit, Vector3 start, Vector3 end)
    {
        var time = 0f;
        deposit.Show(true);
        // moveDuration is in milliseconds, so 1000 becomes 1 s; with zero or less the loop is
        // skipped and the deposit snaps to the end.
        var settingMoveDuration = setting.moveDuration / 1000f;
        
        if (moveDespositAnimator)
        {
            moveDespositAnimator.SetTrigger(startMovingTrigger);
        }

        while (time < settingMoveDuration)
        {
            var t = time / settingMoveDuration;
            // Stops if the deposit was destroyed mid-slide, for example by a pickup or exit; the
            // stop trigger is then not fired.
            if (!deposit)
            {
                yield break;
            }
            deposit.transform.position = Vector3.Lerp(start, end, setting.curve == null ? t : setting.curve.Evaluate(t));
            yield return null;
            time += Time.deltaTime;
        }
        
        if (moveDespositAnimator)
        {
            moveDespositAnimator.SetTrigger(stopMovingTrigger);
        }

        deposit.transform.position = end;
    }

    private void OnCustomerFinishedWorking(Customer customer)
    {
        if (droppedObjects.TryGetValue(customer, out var desposit))
        {
            // With no unspawn anchors or a non-positive time the visibility change is immediate;
            // otherwise it waits for the tween, whose length is gotoUnspawnTime in milliseconds
            // (500 gives 0.5 s).
            if (unspawnPosition.Count == 0 || gotoUnspawnTime <= 0)
            {
                desposit.Show(!hideAfterWork);
            }
            else
            {
                // deposit.index is the drop setting index stored in DoDrop, so the same setting
                // always uses the same unspawn anchor modulo the anchor count.
                var position = unspawnPosition[desposit.index % unspawnPosition.Length];

                desposit.transform.DOMove(position.WorldPosition, gotoUnspawnTime / 1000f).onComplete +=
                    () => desposit.Show(!hideAfterWork);
            }
        }

        if (!pickupAtStartOfWork)
        {
            CheckPickup(customer);
        }
    }

    private void OnHeroStartedInteraction(Customer customer)
    {
        CheckDrop(customer, heroDropBasketDelay);
    }

    private void OnCustomerStartWorking(CustomerAndAnimation startWork)
    {
        var customer = startWork.customer;
        // A matching drop setting ends handling here, even when the deposit already exists, so
        // pickup at start of work only happens where no drop setting matches.
        if (CheckDrop(customer, 0))
        {
            return;
        }

        if (pickupAtStartOfWork)
        {
            CheckPickup(customer);
        }
    }

    private bool CheckDrop(Customer customer, int delay)
    {
        for (var index = 0; index < dropSettings.Length; index++)
        {
            StationSettings settings = dropSettings[index];
            if (settings.station == customer.currentStation && settings.depositSettings.IsAffected(customer))
            {
                if (droppedObjects.ContainsKey(customer))
                {
                    return true;
                }

                StartCoroutine(DoDrop(customer, settings, index, delay));
                return true;
            }
        }

        return false;
    }

    private IEnumerator DoDrop(Customer customer, StationSettings settings, int index, int delay)
    {
        if (delay > 0)
        {
            WaitForBasket.Set(delay);
            yield return WaitForBasket;
        }

        // Checked again after the wait, since an undelayed drop from the customer starting work
        // may have stored a deposit for this customer meanwhile.
        if (droppedObjects.ContainsKey(customer))
        {
            yield break;
        }

        // Anchor chosen by setting index modulo anchor count; for example, index 2 with two
        // anchors uses anchor 0.
        Vector3 position = depositPosition[index % depositPosition.Count].WorldPosition;
        Deposit deposit = settings.depositSettings.SpawnContainer(customer, position);
        deposit.index = index;
        droppedObjects.Add(customer, deposit);
    }

    private void CheckPickup(Customer customer)
    {
        for (var i = 0; i < pickupSettings.Length; i++)
        {
            var setting = pickupSettings[i];
            if (setting.station == customer.currentOrder.station)
            {
                if (RemoveBasket(customer))
                {
                    break;
                }
            }
        }
    }

    private bool RemoveBasket(Customer customer)
    {
        if (droppedObjects.TryGetValue(customer, out var deposit))
        {
            deposit.ToCustomer(customer);
            droppedObjects.Remove(customer);
            deposit.Destroy();
            return true;
        }

        return false;
    }
}
