/*
 * A singleton that gives arriving customers a waiting seat and later moves them on to work
 * stations. ReserveWaitingStation gives a free WaitingStation immediately or adds the customer to
 * _customerQueue, which Update drains one customer per frame as stations free up. WaitingNodes
 * pair each waiting station with a seated customer. When a common station frees up, the first node
 * whose customer ordered for that station's parameters is sent there and the node is cleared. Init
 * must run first, because it creates the queue and subscribes to the station, rage-quit, exit and
 * end-of-shift events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using DG.Tweening;
using ELRENOR;
using Random = UnityEngine.Random;

public class WaitingRoom : Singleton<WaitingRoom>
{
    public List<WaitingQueue.QueueNode> WaitingNodes;
    public List<Customer> _customerQueue;
    public bool prioritizeUpgradedStations = true;

    public override IEnumerator Init()
    {
        _customerQueue = new List<Customer>();
        GameEventSystem.Events.customerExit.AddListener(OnCustomerExit, this);
        using (GameEventSystem.Context(this))
        {
            EventHolder ev = GameEventSystem.Events;
            ev.CustomerLeaveStation.AddListener(CustomerLeaveStation);
            ev.UnblockStation.AddListener(CustomerLeaveStation);
            ev.OnCustomerRageQuit.AddListener(CustomerRageQuit);
            ev.endOfShift.AddListener(EndOfShift);
        }
        return base.Init();
    }

    public void CustomerRageQuit(Customer customer)
    {
        Station station = customer.currentStation;
        if (customer.currentStation == null) return;
        // Only a common station pulls in a waiting customer; rage-quitters who are not at any
        // station are ignored.
        if (station.QueueNodeType == QueueNodeType.CommonStation)
        {
            SendCustomerToWorkFromWaiting(station);
        }
    }

    public void CustomerLeaveStation(Station station)
    {
        // This is also bound to UnblockStation, so an unblocked common station pulls in a waiting
        // customer just like one that was vacated.
        if (station.QueueNodeType == QueueNodeType.CommonStation)
        {
            SendCustomerToWorkFromWaiting(station);
        }

        // A vacated waiting station is only announced here; refilling it happens in Update from
        // _customerQueue.
        if (station.QueueNodeType == QueueNodeType.WaitingStation)
        {
            GameEventSystem.Events.CustomerLeaveWaitingStaion.Invoke(station);
        }
    }

    void SendCustomerToWorkFromWaiting(Station station)
    {
        // A blocked station leaves its matching waiting customer seated.
        if (station.Blocked) return;

        // Record
        WaitingQueue.QueueNode node = GetWaitingNodeByOrderType(station.parameters);
        // When no seated customer ordered for this station type, the station stays empty.
        if (node == null) return;

        // Moves the customer first, then clears the node and frees its waiting station so that it
        // can be handed out again.
        node.Customer.MoveToWorkStation(station, true);
        node.Customer.MoveDummies(station);

        // Free up
        node.Customer = null;
        node.Taken = false;
        node.Station.FreeStation();
    }

    public void SendCustomerToWaitingRoom(Customer customer)
    {
        // Takes the first untaken node in list order. When every node is taken, the customer is
        // logged and left where they are.
        WaitingQueue.QueueNode node = WaitingNodes.FirstOrDefault(o => o.Taken == false);
        if (node == null)
        {
            Debug.LogErrorFormat("Can't find free node for {0}", customer);
            return;
        }
        node.Customer = customer;
        node.Taken = true;

        customer.MoveToWaitingStation(node.Station);
    }
    #region Lifecycle

    public void OnDestroy()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void Update()
    {
        if (_customerQueue == null || _customerQueue.Count < 1)
            return;
            
        WaitingStation emptyStation = GetFirstEmptyStation();
        if (emptyStation)
        {
            // Serves the queue first in, first out, and at most one customer per frame.
            emptyStation.ReserveStation(_customerQueue[0]);
            _customerQueue[0].GiveWaitingStation(emptyStation);
            _customerQueue.RemoveAt(0);
        }
    }

    // We prepare the spot for the customer so that if new customers arrive while the character is still walking, they
    // do not think there are empty waiting stations that they should use on queue
    public void ReserveWaitingStation(Customer customer)
    {
        WaitingStation emptyStation = GetFirstEmptyStation();
        if (emptyStation != null)
        {
            emptyStation.ReserveStation(customer);
            customer.GiveWaitingStation(emptyStation);
        }
        else
        {
            // AddCustomerToQueue ignores a customer who is already queued, so repeated calls add
            // no duplicates.
            AddCustomerToQueue(customer);
        }
    }

    public WaitingStation GetFirstEmptyStation()
    {
        // Runs two passes in WaitingNodes order: first an enabled, upgraded, free station, then
        // any enabled free one. For example, with nodes [A plain and free, B upgraded and free],
        // it returns B with prioritizing on and A with it off.
        if (prioritizeUpgradedStations)
        {
            for (int i = 0; i < WaitingNodes.Count; i++)
            {
                Station station = WaitingNodes[i].Station;
                if (station.enabled && station.IsUpgraded() && station.IsFree())
                {
                    return station as WaitingStation;
                }
            }
        }

        for (int i = 0; i < WaitingNodes.Count; i++)
        {
            Station station = WaitingNodes[i].Station;
            if (station.enabled && station.IsFree())
            {
                return station as WaitingStation;
            }
        }

        return null;
    }

    public WaitingQueue.QueueNode GetWaitingNodeByOrderType(StationParameters parameters)
    {
        foreach (WaitingQueue.QueueNode node in WaitingNodes)
        {
            // Matches on the order's station parameters and returns the first match in list order,
            // so earlier nodes win no matter when their customers arrived.
            if (node.Taken && node.Customer != null && node.Customer.currentOrder != null &&
                node.Customer.currentOrder.station == parameters)
            {
                return node;
            }
        }

        return null;
    }

    public bool IsWaitingFull
    {
        get
        {
            // All returns true for an empty list, so with no nodes the room counts as both full
            // and empty.
            var value = WaitingNodes.All(o => o.Taken);
            return value;
        }
    }

    public bool IsWaitingEmpty
    {
        get
        {
            var value = WaitingNodes.All(o => !o.Taken);
            return value;
        }
    }

    public void AddCustomerToQueue(Customer aCustomer)
    {
        // Checks for the same customer first, so each customer appears in the queue at most once.
        for (int i = _customerQueue.Count - 1; i >= 0; i--)
        {
            if (_customerQueue[i] == aCustomer)
            {
                return;
            }
        }

        _customerQueue.Add(aCustomer);
    }

    private void OnCustomerExit(Customer arg0)
    {
        // The implicit bool check skips a null customer before removal.
        if (arg0)
        {
            _customerQueue.Remove(arg0);
        }
    }

    /// <summary>
    /// Keeps WaitingNodes in step with the children in the editor. Each child must carry a
    /// WaitingStation, and any child not yet in the list gets a node appended. The first child
    /// without the component logs an error and ends the scan, so children after it are not added.
    /// </summary>
    private void OnValidate()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            var waitingStation = transform.GetChild(i).GetComponent<WaitingStation>();
            if (waitingStation == null)
            {
                Debug.LogErrorFormat("Children object {0} has no WaitingStation component on it.",transform.GetChild(i));
                return;
            }
            else if (WaitingNodes.Any(o => o.Station == waitingStation))
            {
                continue;
            }
            else
            {
                WaitingNodes.Add(new WaitingQueue.QueueNode()
                {
                    Station = waitingStation,
                });
            }
        }
    }

    private void EndOfShift()
    {
        // In a bar level, end of shift despawns only the customer seated at the first node.
        if (LevelScheduler.Instance.IsBar)
        {
            if (WaitingNodes[0].Customer != null)
            {
                WaitingNodes[0].Customer.Despawn();
            }
        }
    }

    #endregion
}
