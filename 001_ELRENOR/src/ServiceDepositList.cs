/*
 * Maps services to deposit prefabs and instantiates the prefab for a service at a given position,
 * telling the deposit which customer it came from.
 */
using UnityEngine;

public class ServiceDepositList : ScriptableObject
{
    [SerializeField]
    private ServiceAndDespositPrefab[] serviceAndPrefabs;
        
    [System.Serializable]
    public struct ServiceAndDespositPrefab
    {
        public Service service;
        public Deposit prefab;
    }

    /// <summary>
    /// Searches from the end, so the last entry for a service wins, and returns -1 when none
    /// matches or the array is null; for example, entries for services A, B, A give 2 for A.
    /// </summary>
    public int GetServiceIndex(Service service)
    {
        int count = serviceAndPrefabs == null ? 0 : serviceAndPrefabs.Length;
        for (count--; count >= 0; count--)
        {
            if (serviceAndPrefabs[count].service == service)
            {
                break;
            }
        }
        return count;
    }

    public Deposit SpawnContainer(Customer customer, Vector3 position, int index)
    {
        var prefab = serviceAndPrefabs[index].prefab;
        var deposit = Instantiate(prefab, position, Quaternion.identity);
        deposit.FromCustomer(customer);
        return deposit;
    }
}
