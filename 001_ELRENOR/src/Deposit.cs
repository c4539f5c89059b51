using UnityEngine;

/// <summary>
/// Container a customer leaves its luggage in while served (spawned by DepositStation): it takes
/// the luggage from the customer and hands it back at pickup.
/// </summary>
public class Deposit : MonoBehaviour
{
    [Tooltip("Where the luggage sits in the container; the container itself when empty.")]
    [SerializeField]
    private Transform content;

    /// <summary>
    /// Index of the drop setting that spawned this container; picks its unspawn anchor.
    /// </summary>
    [HideInInspector]
    public int index;

    private Transform luggage;

    public void FromCustomer(Customer customer)
    {
        luggage = customer.DepositLuggage(content ? content : transform);
    }

    public void ToCustomer(Customer customer)
    {
        customer.PickupLuggage(luggage);
        luggage = null;
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }
}
