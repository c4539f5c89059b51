/*
 * Singleton that turns spawnCustomer events into customer objects and hands exit points to
 * departing characters. OnSpawnCustomer takes the spawn anchor named in the parameters and builds
 * the customer through InstantiateCustomer, which draws a CustomerData from a pool without
 * repeats. It then either starts the customer at once through SpawnCustomer or sends it to the
 * matching init point. activeCustomers is cleared on enable and loses customers when they exit or
 * their mood is dead.
 */
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using Random = UnityEngine.Random;

public class CustomerSpawner : Singleton<CustomerSpawner>
{
    public GameObject        MultipleCustomerPrefab;
    [SerializeField] private CustomerData[]   customers;

    [SerializeField] private GameObject customerDoorCollider;

    [Space(6)]
    [SerializeField] [AnchorRef(iconName = "GreenArrow", minCount = 1)]
    public           AnchorReference spawnPoints;
    
    [SerializeField] private CustomerInitPoint[] InitPoints;

    [SerializeField] [AnchorRef(iconName = "RedArrow", minCount = 1)]
    public AnchorReference exitPoints;

    [SerializeField] [AnchorRef(iconName = "AngryArrow")]
    public AnchorReference angryExitPoints;

    private List<CustomerData> customersPool = new List<CustomerData>();

    private CustomerData lastSpawnedCustomer;

    [HideInInspector]    
    public List<Customer> activeCustomers = new List<Customer>();

    public static Vector3 GetFarthestExitPoint(CharacterBehaviour character, bool isAngry)
    {
        return Instance.GetFarthestExitPointNonStatic(character, isAngry);
    }

    /// <summary>
    /// Returns the angry exit anchor nearest to the character on the navmesh, or the world origin
    /// when no angry set exists; normal exits are never consulted.
    /// </summary>
    public Vector3 GetFirstExitPoint(CharacterBehaviour character)
    {
        if (angryExitPoints != null)
        {
            return angryExitPoints.NearestNavmeshPoint(character).WorldPosition;
        }

        return Vector3.zero;
    }
    
    private Vector3 GetFarthestExitPointNonStatic(CharacterBehaviour character, bool isAngry )
    {
        if (exitPoints.Length == 0)
        {
            Debug.LogError("You must have at least 1 exit point on Customer Spawner");
            return Vector3.zero;
        }

        // The angry set is used only when isAngry is set and that set exists and is non-empty;
        // otherwise the normal exits are used, and the anchor farthest from the character wins.
        AnchorReference anchorRef = isAngry && angryExitPoints != null && angryExitPoints.Length > 0 ? angryExitPoints : exitPoints;
        return anchorRef.FarthestNavmeshPoint(character).WorldPosition;
    }

    private void OnEnable()
    {
        activeCustomers.Clear();

        // While an in-game cinematic is paused the component is destroyed, and OnDisable likewise
        // keeps its listeners during that pause.
        if (InGameCinematicSceneLoader.Instance && InGameCinematicSceneLoader.Instance.Pause)
        {
            Destroy(this);
        }

        GameEventSystem.Events.spawnCustomer.AddListener(OnSpawnCustomer,  this);
        GameEventSystem.Events.customerExit.AddListener( OnCustomerExit,  this);
        GameEventSystem.Events.moodDecreased.AddListener(OnMoodDecreased, this);
    }

    private void OnMoodDecreased(Customer customer)
    {
        if (customer.mood.IsDead())
        {
            activeCustomers.Remove(customer);
        }
    }

    protected void OnCustomerExit(Customer customer)
    {
        if (customer)
        {
            activeCustomers.Remove(customer);
        }
    }

    private void OnDisable()
    {
        if (InGameCinematicSceneLoader.Instance && InGameCinematicSceneLoader.Instance.Pause)
            return;

        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public override void SanityCheck()
    {
        if (spawnPoints.Length <= 0)
        {
            Debug.LogError(name + ": No Spawn point.");
        }

        if (exitPoints.Length <= 0)
        {
            Debug.LogError(name + ": No Exit point");
        }

        if (customers == null || customers.Length < 1)
        {
            Debug.LogError(name + ": No customer prefabs.");
        }
    }

    private void OnSpawnCustomer(CustomerParameters customerParameters)
    {
        // The same SpawnPoint index selects both the spawn anchor and the init point, so
        // InitPoints must line up entry by entry with spawnPoints.
        AnchorPoint point    = spawnPoints[customerParameters.SpawnPoint];
        Customer    customer = InstantiateCustomer<Customer>(point, customerParameters);
        var  doorColliderRef  = customer.GetComponent<Transform>();
        if (customerDoorCollider)
            Instantiate(customerDoorCollider, doorColliderRef);
        if (InitPoints.Length < 1)
        {
            SpawnCustomer(customer);
            return;
        }
            

        CustomerInitPoint initPoint = InitPoints[customerParameters.SpawnPoint];
        if (initPoint == null)
        {
            Debug.LogWarning("Init point is not assigned on Customer Spawner");
            SpawnCustomer(customer);
            return;
        }
        // Here the customer walks to its init point instead; the OnSpawn coroutine and
        // customerSpawned event are not started on this path.
        customer.CheckLuggage();
        var command = new MoveToParam(initPoint);
        customer.MoveTo(command);

    }

    private void SpawnCustomer(Customer customer)
    {
        customer.CheckLuggage();
        // Run on the spawner, so it stops if the spawner is disabled or destroyed.
        StartCoroutine(customer.OnSpawn());
        GameEventSystem.Events.customerSpawned.Invoke(customer);
    }

    public T InstantiateCustomer<T>(AnchorPoint spawnPoint = null, CustomerParameters customerParameters = null) where T : Customer
    {
        
        // Customer types are drawn without repeats; when the pool is refilled, the type spawned
        // last is left out (unless it is the only type) so the same type is not picked twice in a
        // row across the refill.
        if (customersPool.Count < 1)
        {
            customersPool.AddRange(customers);

            if (lastSpawnedCustomer != null && customersPool.Count > 1)
            {
                customersPool.Remove(lastSpawnedCustomer);
            }
        }

        // In office levels the index is the parameters' MCount and the entry stays in the pool;
        // elsewhere it is random and removed. Example with A, B, C: drawing A, C, B empties the
        // pool, the refill drops B, and the next draw is A or C.
        int index = LevelScheduler.Instance.IsOffice ? customerParameters.MCount : Random.Range(0, customersPool.Count);
        
        T customer = customersPool[index].SpawnCustomer<T>(customerParameters, spawnPoint);
        // A customer whose character carries luggage gets one of the game's luggages in hand.
        if (customer.Character.hasLuggage)
            customer.Luggage = GameParameters.Instance.luggages.GetElementAtRandomIndex();
        // Recorded before removal so the next refill can leave this type out.
        lastSpawnedCustomer = customersPool[index];
        
        if (!LevelScheduler.Instance.IsOffice)
        {
            customersPool.RemoveAt(index);
        }

        return customer;
    }

    public AnchorPoint GetRandomSpawnPoint()
    {
        if (spawnPoints.Length == 0)
        {
            Debug.LogError("You must have at least 1 spawn point on Customer Spawner");
            return null;
        }

        // Integer Random.Range excludes the upper bound, so indices 0 to Length - 1 are possible.
        int randomIndex = Random.Range(0, spawnPoints.Length);
        return spawnPoints[randomIndex];
    }

    public CustomerData GetRandomCustomerData()
    {
        return customers.GetElementAtRandomIndex();
    }
}
