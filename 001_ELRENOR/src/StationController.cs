/*
 * Drives a station's animator from customer work events. A trigger name left empty leaves its
 * event unsubscribed, and names are hashed once on enable. Start and finish events act only for a
 * customer whose current station is this one, and that customer is remembered so its later start
 * of movement fires the leave trigger.
 */
using System.Linq;
using ELRENOR;
using UnityEngine;

internal class StationController : ELRENORMono
{
    [SerializeField] private Service[] services;
    [SerializeField] private Station station;
    [SerializeField] private Animator animator;
    [SerializeField] private string triggerWhenCustomerStartsWorking;
    [SerializeField] private string triggerWhenCustomerStopsWorking;
    [SerializeField] private string triggerWhenCustomerLeaves;
    [SerializeField] private string booleanCustomerHasService = "hasService";

    private int startHash;
    private int stopHash;
    private int leaveHash;
    private int hasServiceHash;
    private Customer myCustomer;

    private void OnEnable()
    {
        // Missing references fall back to a child Station and to that station's own Animator.
        if (!station)
        {
            station = GetComponentInChildren<Station>(true);
        }

        if (!animator)
        {
            animator = station.GetComponent<Animator>();
        }

        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            if (!string.IsNullOrEmpty(triggerWhenCustomerStartsWorking))
            {
                startHash = Animator.StringToHash(triggerWhenCustomerStartsWorking);
                events.customerStartedWork.AddListener(OnCustomerStartsWorking);
            }

            if (!string.IsNullOrEmpty(triggerWhenCustomerStopsWorking))
            {
                stopHash = Animator.StringToHash(triggerWhenCustomerStopsWorking);
                events.customerFinishedWork.AddListener(OnCustomerFinishWork);
            }

            if (!string.IsNullOrEmpty(triggerWhenCustomerLeaves))
            {
                leaveHash = Animator.StringToHash(triggerWhenCustomerLeaves);
                events.customerStartedMoving.AddListener(OnCustomerMoves);
            }

            // Hashed regardless of the trigger names, since CheckCustomer always sets this bool.
            hasServiceHash = Animator.StringToHash(booleanCustomerHasService);
        }
    }

    private void OnCustomerMoves(Customer customer)
    {
        // Only the remembered customer fires the leave animation, and it is forgotten afterwards
        // so a second move event does nothing.
        if (customer == myCustomer)
        {
            animator.SetTrigger(leaveHash);
            myCustomer = null;
        }
    }

    private void OnCustomerStartsWorking(CustomerAndAnimation customerAndAnim)
    {
        if (CheckCustomer(customerAndAnim.customer))
        {
            return;
        }

        animator.SetTrigger(startHash);
    }

    /// <summary>
    /// Returns true when the customer is not at this station, so callers stop. Otherwise it
    /// remembers the customer and sets the hasService bool when any order in its order list uses
    /// one of the configured services.
    /// </summary>
    private bool CheckCustomer(Customer customer)
    {
        if (customer.currentStation != station)
        {
            return true;
        }

        myCustomer = customer;
        var isService = false;
        foreach (var order in customer.Parameters.orderList)
        {
            if (services.Contains(order.service))
            {
                isService = true;
                break;
            }
        }
        
        animator.SetBool(hasServiceHash, isService);
        
        return false;
    }

    private void OnCustomerFinishWork(Customer customer)
    {
        if (CheckCustomer(customer))
        {
            return;
        }

        animator.SetTrigger(stopHash);
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }
}
