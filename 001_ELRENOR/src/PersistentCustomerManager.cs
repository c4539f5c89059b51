/*
 * Keeps a registry of persistent customers paired with their home stations and answers
 * find-persistent-customer events by giving the order list to one of them. A candidate's home
 * station parameters must equal those derived from the request, and the customer must be in the
 * available state; one candidate is chosen at random. When none qualifies, customerExit is raised
 * with null. The registry is emptied when the level finishes and on disable, and OnDisable also
 * removes every event subscription of this manager.
 */
using ELRENOR;
using ELRENOR.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class PersistentCustomerManager : Singleton<PersistentCustomerManager>
{
    struct StationCustomer
    {
        public readonly PersistentCustomerSpawnStation SpawnStation;
        public readonly PersistentCustomer customer;

        public StationCustomer(PersistentCustomerSpawnStation spawnStation, PersistentCustomer p_customer)
        {
            SpawnStation = spawnStation;
            customer = p_customer;
        }
    }

    /// <summary>
    /// RegisterCustomer adds entries without checking for duplicates, so a customer registered
    /// twice is listed twice and has double the chance of being chosen.
    /// </summary>
    List<StationCustomer> customers;

    protected override void Awake()
    {
        base.Awake();
        
        customers = new List<StationCustomer>();

        GameEventSystem.Events.findPersistentCustomer.AddListener(OnPersistentCustomerRequest, this);
        GameEventSystem.Events.levelFinished.AddListener(OnLevelFinished, this);
    }

    void OnDisable()
    {
        customers.Clear();
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    void OnLevelFinished()
    {
        customers.Clear();
    }

    void OnPersistentCustomerRequest(CustomerParameters customerParameters)
    {
        Debug.Log("OnPersistentCustomerRequest".InYellow());
        
        // The filter is built into a list first so that its Count and the random pick work on the
        // same snapshot.
        var potentialCustomers = customers.Where(c => c.SpawnStation.parameters == customerParameters.PersistantStationParameters()
                                                     && c.customer.IsAvailable()).ToList();

        if (potentialCustomers.Count > 0)
        {
            Debug.Log(("Eligible customers :" + potentialCustomers.Count).InYellow());
            
            var selectedCustomer = potentialCustomers.GetElementAtRandomIndex();
            selectedCustomer.customer.SetOrderList(customerParameters);
        }
        else
        {
            GameEventSystem.Events.customerExit.Invoke(null);
            Debug.Log("No eligible customers".InYellow());
        }
    }
    
    public void RegisterCustomer(PersistentCustomerSpawnStation spawnStation, PersistentCustomer customer)
    {
        Debug.Log("Register PersistentCustomer".InYellow());
        customers.Add(new StationCustomer(spawnStation, customer));
    }
}
