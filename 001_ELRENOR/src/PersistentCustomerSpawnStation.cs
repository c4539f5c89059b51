/*
 * A station that, on every level load, spawns a persistent customer and seats it at once when the
 * station is empty, instead of waiting for a customer to walk in. Pointer events highlight the
 * station as usual and are then forwarded to that customer.
 */
using ELRENOR;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class PersistentCustomerSpawnStation : Station
{
    protected override void OnEnable()
    {
        base.OnEnable();
        GameEventSystem.Events.levelLoaded
            .AddListener(OnLevelLoaded, this);
    }

    private void OnLevelLoaded(LevelComposition arg0)
    {
        if (occupant == null)
        {
            var persistentCustomer = Singleton<CustomerSpawner>.Instance.InstantiateCustomer<PersistentCustomer>(customerPoints);
            LinkPersistentCustomer(persistentCustomer);
            // Placed on the first customer anchor so it starts at the seat rather than where it
            // was instantiated.
            occupant.transformCached.position = customerPoints[0].WorldPosition;
            persistentCustomer.OnSpawn();
        }
        else
        {
            Debug.Log("Persistant station already has a customer");
        }
    }

    /// <summary>
    /// reserve the station and seat the persistent customer in it
    /// </summary>
    /// <param name="persistentCustomer"></param>
    public void LinkPersistentCustomer(PersistentCustomer persistentCustomer)
    {
        // The reservation must be set first, because CustomerHasArrived ignores any customer other
        // than the reserved one.
        customerReservation = persistentCustomer;
        CustomerHasArrived(persistentCustomer);
        persistentCustomer.SpawnStation = this;
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }
    
    public override void OnPointerEnter()
    {
        base.OnPointerEnter();
        if (occupant)
            (occupant as PersistentCustomer).OnPointerEnter();
    }

    public override void OnPointerExit()
    {
        base.OnPointerExit();
        if (occupant)
            (occupant as PersistentCustomer).OnPointerExit();
    }
}
