/*
 * Keeps one lazily created shared instance whose CustomerID is a random number string, made on
 * first read and kept in PlayerPrefs so later reads return it.
 */
using UnityEngine;

public class CustomerManager
{
    private const string CUSTOMER_ID_KEY = "customer id";

    private static CustomerManager instance;
    private CustomerManager() {}
    public static CustomerManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CustomerManager();
            }
            return instance;
        }
    }

    public string CustomerID
    {
        get
        {
            if (!PlayerPrefs.HasKey(CUSTOMER_ID_KEY))
            {
                // The integer Range excludes its maximum, so the ID falls between 0 and
                // int.MaxValue minus one, stored as decimal text.
                PlayerPrefs.SetString(CUSTOMER_ID_KEY, Random.Range(0, int.MaxValue).ToString());
            }
            return PlayerPrefs.GetString(CUSTOMER_ID_KEY);
        }
    }
}
