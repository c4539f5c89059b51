/*
 * Displays one generated customer as a row of read-only text fields. BalanceGenerator parents the
 * row into its container and later destroys it through Go.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomerInfo : MonoBehaviour
{
    [SerializeField] private InputField time;
    [SerializeField] private InputField smcType;
    [SerializeField] private InputField spawnPoint;
    [SerializeField] private InputField minMood;
    [SerializeField] private InputField maxMood;
    [SerializeField] private InputField luggage;
    [SerializeField] private InputField mc;
    [SerializeField] private InputField mcCount;
    [SerializeField] private InputField orders;
    [SerializeField] private RectTransform rect;
    /// <summary>
    /// The object that BalanceGenerator destroys when it rebuilds or clears the rows.
    /// </summary>
    public GameObject Go;

    public void Init(RectTransform parent, BalanceGenerator.GCustomer customer)
    {
        rect.SetParent(parent);
        rect.localScale = Vector3.one;
        time.text = customer.Time.ToString();
        smcType.text = customer.SmcType.ToString();
        spawnPoint.text = customer.SpawnPoint.ToString();
        minMood.text = customer.InitMood.ToString();
        maxMood.text = customer.MaxMood.ToString();
        luggage.text = customer.Luggage.ToString();
        mc.text = customer.MC.ToString();
        mcCount.text = customer.MCount.ToString();
        foreach (var order in customer.Orders)
        {
            // Appends to whatever text the field already holds, with each order followed by "; ".
            orders.text += order + "; ";
        }
    }
}
