/*
 * Runs a customer line made of work nodes and queue nodes, each tied to a station, and overflows
 * into the shared WaitingRoom's waiting nodes. A new customer takes the first free node in that
 * order and is sent to its station. When a customer leaves a work station or rage quits, the node
 * is cleared and ShiftQueue refills the line from the front backwards. Enabled queues register in
 * a static list, so the static lookups can search across all of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using UnityEngine;

public class WaitingQueue: ELRENORMono
{
    /// <summary>
    /// Filled in OnEnable and emptied in OnDisable, so the static lookups see only enabled queues.
    /// </summary>
    public static List<WaitingQueue> AllQueues = new List<WaitingQueue>();

    public StationParameters QueueStationParametes;
    public List<QueueNode> QueueNodes;
    public List<QueueNode> WorkNodes;
    /// <summary>
    /// True only while ShiftQueue runs.
    /// </summary>
    public bool QueueMoving;
    /// <summary>
    /// Customers are turned away only when this is set and both the queue nodes and the waiting
    /// room are full.
    /// </summary>
    [SerializeField] private bool rageQuitOnFullQueue = false;

    private WaitingRoom _room;

    [Serializable]
    public class QueueNode
    {
        public Station Station;
        public Customer Customer;
        public bool Taken;
    }

    private void OnEnable ()
    {
        AllQueues.Add(this);
        _room = Singleton<WaitingRoom>.Instance;
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.CustomerLeaveStation.AddListener(CustomerLeaveStation);
            events.OnCustomerRageQuit.AddListener(CustomerRageQuit);
        }
    }
    
    private void OnDisable ()
    {
        AllQueues.Remove(this);
    }

    /// <summary>
    /// Searches only the list that matches the station's node type, so a waiting-room station or
    /// another queue's station gives null.
    /// </summary>
    private QueueNode FindNode (Station station)
    {
        switch (station.QueueNodeType)
        {
            case QueueNodeType.None:
                return null;
            case QueueNodeType.WorkStation:
                return WorkNodes.Find(o => o.Station == station);
            case QueueNodeType.QueueStation:
                return QueueNodes.Find(o => o.Station == station);
            default:
                return null;
        }
    }

    /// <summary>
    /// With no queue nodes, this and IsQueueFull are both true, because All on an empty list
    /// returns true.
    /// </summary>
    private bool IsQueueEmpty
    {
        get { return QueueNodes.All(o => !o.Taken); }
    }

    public bool IsQueueFull
    {
        get { return QueueNodes.All(o => o.Taken); }
    }

    /// <summary>
    /// Returns null only when every work, queue and waiting-room node is taken.
    /// </summary>
    private QueueNode SelectNextFreeNode ()
    {
        var node = WorkNodes.FirstOrDefault(o => !o.Taken);
        if (node == null)
        {
            node = QueueNodes.FirstOrDefault(o => !o.Taken);
            if (node == null)
            {
                node = _room.WaitingNodes.FirstOrDefault(o => !o.Taken);
            }
        }

        return node;
    }

    public void ProcessCustomerOnQueue (Customer customer)
    {
        if (IsQueueFull && rageQuitOnFullQueue && Singleton<WaitingRoom>.Instance.IsWaitingFull)
        {
            // A customer marked endOfService is despawned; any other customer is passed to
            // OnMoodDeadWhileAsking(true, true).
            if (customer.endOfService)
            {
                customer.Despawn();
                return;
            }
            customer.OnMoodDeadWhileAsking(true, true);
            return;
        }

        var freeNode = SelectNextFreeNode();
        if (freeNode == null)
        {
            Debug.LogErrorFormat("All full lets wait! {0}", gameObject);
            return;
        }
        
        freeNode.Customer = customer;
        freeNode.Taken = true;
        // The source node is a temporary one with no Station, so SendCustomerToNode clears no
        // station on the source side.
        var queueNode = new QueueNode();
        queueNode.Customer = customer;
        SendCustomerToNode(queueNode, freeNode);
    }

    public void SendCustomerToNode (QueueNode sendFrom, QueueNode sendTo)
    {
        // Both stations lose their occupant and reservation before the customer moves; the
        // customer then passes to the target node and the source node is freed.
        sendTo.Station.occupant = null;
        sendTo.Station.customerReservation = null;
        if (sendFrom.Station)
        {
            sendFrom.Station.occupant = null;
            sendFrom.Station.customerReservation = null;
        }
        sendTo.Customer = sendFrom.Customer;
        sendTo.Taken = true;
        sendFrom.Customer = null;
        sendFrom.Taken = false;

        switch (sendTo.Station.QueueNodeType)
        {
            case QueueNodeType.WorkStation:
                if (sendTo.Customer != null)
                {
                    sendTo.Customer.MoveToWorkStation(sendTo.Station, true);
                }
                break;
            case QueueNodeType.QueueStation:
                sendTo.Customer.MoveToWaitingStation(sendTo.Station);
                break;
            case QueueNodeType.WaitingStation:
                sendTo.Customer.MoveToWaitingStation(sendTo.Station);
                break;
        }
    }

    /// <summary>
    /// Handles only customers at work or queue stations who belong to this queue, because the event
    /// reaches every queue.
    /// </summary>
    public void CustomerRageQuit (Customer customer)
    {
        var station = customer.currentStation;
        if (station == null)
            return;
        if (station.QueueNodeType == QueueNodeType.WorkStation || station.QueueNodeType == QueueNodeType.QueueStation)
        {
            if (customer.Queue != this)
                return;

            var node = FindNode(station);
            if (node == null)
                return;
            node.Taken = false;
            node.Customer = null;
            ShiftQueue();
        }
    }

    public void CustomerLeaveStation (Station station)
    {
        if (station.QueueNodeType == QueueNodeType.WorkStation)
        {
            // The leave event reaches every queue, so only the queue holding the station's node frees
            // it; a node's station may have parameters of its own, as the lift's waiting spot has.
            var node = FindNode(station);
            if (node == null)
                return;
            node.Taken = false;
            node.Customer = null;
            ShiftQueue();	
        }
    }

    /// <summary>
    /// The order matters: free work stations take the front customers, then the line closes up, and
    /// then free slots at the back are filled from the waiting room.
    /// </summary>
    public void ShiftQueue ()
    {
        QueueMoving = true;
        ProcessWorkingStations();
        ProcessQueueStations();
        ProcessWaitingStations();
        QueueMoving = false;
    }

    private void ProcessWorkingStations ()
    {
        // The free work nodes are listed first; each one then takes the frontmost taken queue
        // node.
        var nodes = WorkNodes.Where(queueNode => !queueNode.Taken).ToList();
        for (var i = 0; i < nodes.Count; i++)
        {
            var workStation = nodes[i];
            if (!IsQueueEmpty)
            {
                var customerNode = QueueNodes.First(o => o.Taken);
                SendCustomerToNode(customerNode, workStation);   
            }
        }   
    }

    private void ProcessQueueStations ()
    {
        if (IsQueueEmpty)
            return;
        // In one pass a customer moves at most one step forward: [free, A, B] becomes [A, B,
        // free], but [free, free, A] becomes [free, A, free].
        for (int i = 0; i < QueueNodes.Count - 1; i++)
        {
            var currentNode = QueueNodes[i];
            var nextNode = QueueNodes[i + 1];
            if (currentNode.Taken == false && nextNode.Taken)
            { 
                SendCustomerToNode(nextNode, currentNode);
            }
        }
    }

    private void ProcessWaitingStations ()
    {
        if (_room.IsWaitingEmpty)
            return;
        // Free queue nodes are counted after compaction; each takes the waiting node the room
        // picks for this queue's parameters, and the loop stops when the room is empty or returns
        // null.
        var nodes = QueueNodes.Where(queueNode => !queueNode.Taken).ToList();
 
        for (var i = 0; i < nodes.Count; i++)
        {
            if (_room.IsWaitingEmpty)
                return;
            var currentNode = nodes[i];
            var nextNode = _room.GetWaitingNodeByOrderType(QueueStationParametes);
            if (nextNode == null)
                return;
            SendCustomerToNode(nextNode, currentNode);
        }
    }

    /// <summary>
    /// Returns the first enabled queue whose parameters are equal by ==, or null.
    /// </summary>
    public static WaitingQueue GetWaitingQueueByParams (StationParameters parameters)
    {
        foreach (var queue in AllQueues)
        {
            if (queue.QueueStationParametes == parameters)
            {
                return queue;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Searches only work nodes, going through the queues in the order they registered.
    /// </summary>
    public static WaitingQueue.QueueNode GetQueueNodeByStationParams (Station station)
    {
        foreach (var queue in AllQueues)
        {
            var node = queue.WorkNodes.FirstOrDefault(x => x.Station == station);
            if (node != null)
            {
                return node;
            }
        }

        return null;
    }
}
