/*
 * Links a customer's current order service to a deposit prefab through a ServiceDepositList. A
 * customer is affected only when the list holds an entry for that service. With no list the index
 * is -1, so nothing matches and SpawnContainer returns null.
 */
using UnityEngine;

public class DespositSettings : ScriptableObject
{
    public ServiceDepositList deposits;

    public bool IsAffected(Customer customer)
    {
        var order = customer.currentOrder;
        return GetServiceIndex(order.service) >= 0;
    }

    public int GetServiceIndex(Service service)
    {
        if (deposits)
        {
            return deposits.GetServiceIndex(service);
        }

        return -1;
    }

    public Deposit SpawnContainer(Customer customer, Vector3 position)
    {
        var serviceIndex = GetServiceIndex(customer.currentOrder.service);
        if (serviceIndex < 0)
        {
            return null;
        }

        return deposits.SpawnContainer(customer, position, serviceIndex);
    }
}
