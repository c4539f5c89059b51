using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The till. Customers done with their orders line up on its spots, one per customer point, point
/// 0 being the front of the line; the hero checks out the customer on the front spot. Customers
/// that find every spot taken wait where they are, in a queue of at most queueCapacity, and get the
/// back spot as it frees.
/// </summary>
public class CheckoutStation : Station
{
    public static CheckoutStation Instance;

    [Header("Checkout")]
    public TimedAnimation heroCheckoutAnimation;
    public bool heroCheckoutWithRightHand = true;

    [Tooltip("How many customers may wait for a free spot before the next one leaves angry.")]
    [SerializeField]
    private int queueCapacity = 3;

    /// <summary>
    /// One place in the checkout line. nextSpot is the spot in front of it, null for the front
    /// spot.
    /// </summary>
    public class Spot
    {
        public Spot nextSpot;
        public AnchorPoint point;

        internal CheckoutStation station;
        internal Customer customer;
        internal bool customerArrived;

        public bool IsFree()
        {
            return customer == null;
        }

        public void ReserveSpot(Customer aCustomer)
        {
            customer = aCustomer;
            customerArrived = false;
        }

        /// <summary>
        /// The customer behind moves up to the freed spot; when nobody stands behind it, the spot
        /// goes to the first customer waiting in the queue.
        /// </summary>
        public void FreeSpot()
        {
            customer = null;
            customerArrived = false;
            station.OnSpotFreed(this);
        }
    }

    private readonly List<Spot> spots = new List<Spot>();
    private readonly List<Customer> customerQueue = new List<Customer>();

    private void Awake()
    {
        Spot spotInFront = null;
        for (int i = 0; i < customerPoints.Length; i++)
        {
            Spot spot = new Spot { nextSpot = spotInFront, point = customerPoints[i], station = this };
            spots.Add(spot);
            spotInFront = spot;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Instance = this;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Spots are searched from the front, so a new customer takes the free spot nearest the till.
    /// </summary>
    public Spot GetFirstFreeSpot()
    {
        for (int i = 0; i < spots.Count; i++)
        {
            if (spots[i].IsFree())
            {
                return spots[i];
            }
        }
        return null;
    }

    public bool IsQueueFull()
    {
        return customerQueue.Count >= queueCapacity;
    }

    public void AddCustomerToQueue(Customer customer)
    {
        if (!customerQueue.Contains(customer))
        {
            customerQueue.Add(customer);
        }
    }

    public void RemoveCustomerFromQueue(Customer customer)
    {
        customerQueue.Remove(customer);
    }

    /// <summary>
    /// True while a customer holds a spot, walking to it or standing on it.
    /// </summary>
    public bool ACustomerIsWaitingToCheckout()
    {
        for (int i = 0; i < spots.Count; i++)
        {
            if (!spots[i].IsFree())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True once the front spot's customer stands on it and waits for the hero.
    /// </summary>
    public bool FirstCustomerIsReadyToCheckout()
    {
        if (spots.Count == 0)
        {
            return false;
        }
        Spot front = spots[0];
        return front.customer != null && front.customerArrived
            && front.customer.GetCurrentStateType() == typeof(CustomerCheckoutState);
    }

    public Customer GetFirstCustomerInQueue()
    {
        return spots.Count == 0 ? null : spots[0].customer;
    }

    /// <summary>
    /// The customer is on its spot: it now stands at the checkout.
    /// </summary>
    public override void CustomerHasArrived(Customer customer)
    {
        Spot spot = GetSpotOf(customer);
        if (spot == null)
        {
            return;
        }
        spot.customerArrived = true;
        customer.currentStation = this;
    }

    /// <summary>
    /// A customer is sent to the spot it holds; the hero goes to the hero points.
    /// </summary>
    public override AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character)
    {
        Spot spot = GetSpotOf(character as Customer);
        if (spot != null)
        {
            return spot.point;
        }
        return base.GetNearestCharacterPoint(character);
    }

    private Spot GetSpotOf(Customer customer)
    {
        if (customer == null)
        {
            return null;
        }
        for (int i = 0; i < spots.Count; i++)
        {
            if (spots[i].customer == customer)
            {
                return spots[i];
            }
        }
        return null;
    }

    private void OnSpotFreed(Spot spot)
    {
        int index = spots.IndexOf(spot);
        Spot spotBehind = index + 1 < spots.Count ? spots[index + 1] : null;
        if (spotBehind != null && spotBehind.customer != null)
        {
            // A customer still walking to its spot moves up on arrival, when its checkout state
            // begins.
            spotBehind.customer.MoveToNextSpot(spot);
            return;
        }

        while (customerQueue.Count > 0)
        {
            Customer customer = customerQueue[0];
            customerQueue.RemoveAt(0);
            if (customer)
            {
                spot.ReserveSpot(customer);
                customer.GiveCheckoutSpot(spot);
                return;
            }
        }
    }
}
