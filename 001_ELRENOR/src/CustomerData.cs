/*
 * Holds one customer type, a prefab and its outfits, and spawns it. SpawnCustomer instantiates the
 * prefab (or the spawner's shared prefab when the parameters' MC is set) at the anchor or the
 * origin, adds the requested Customer component, applies parameters and a name, then dresses it
 * from an outfit pool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ELRENOR.Core;

[System.Serializable]
public class CustomerOutfit
{
    public Material           headMaterial;
    public Material           bodyMaterial;
}
[System.Serializable]
public class CustomerData
{
    public GameObject  prefab;
    public CustomerOutfit[] outfits;
        
    /// <summary>
    /// Outfits not yet used this cycle, refilled only when empty; with three outfits, each is used
    /// once per three spawns.
    /// </summary>
    private List<CustomerOutfit> outfitsPool = new List<CustomerOutfit>();

    public T SpawnCustomer<T>(CustomerParameters customerParameters, AnchorPoint spawnPoint) where T : Customer
    {
        if (!prefab)
        {
            Debug.LogError("Customer prefab has not been assigned in CustomerData");
            return null;
        }

        if (outfitsPool.Count < 1)
        {
            outfitsPool.AddRange(outfits);
        }

        var spawnPrefab = prefab;
        if (customerParameters != null && customerParameters.MC)
            spawnPrefab = ELRENOR.Singleton<CustomerSpawner>.Instance.MultipleCustomerPrefab;
        
        var go       = Object.Instantiate(spawnPrefab, spawnPoint != null ? spawnPoint.WorldPosition : Vector3.zero, Quaternion.identity);

        var          customer = go.AddComponent<T>();
        customer.LinkParameters();
        string name = typeof(T).Name;
        if (customerParameters != null)
        {
            name = $"{name} {customerParameters.time}";
            customer.SetParameters(customerParameters);
        }

        go.name = name;

        // With no outfits at all the pool stays empty and no outfit change is applied.
        if (outfitsPool.Any())
        {
            int index = Random.Range(0, outfitsPool.Count);

            customer.ChangeOutfit(outfitsPool[index]);

            outfitsPool.RemoveAt(index);
        }

        return customer;
    }
}
