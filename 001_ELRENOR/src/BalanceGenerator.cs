/*
 * Builds a table of randomly generated customers for the chosen location and writes it to a
 * tab-separated text file. The create button fills `customers` from the panel generators: the two
 * percentage panels, the min–max mood and order-count ranges, and the weighted order list in
 * OrdersGenerator. It then rebuilds one CustomerInfo row per customer. Pressing create again while
 * customers exist adds one more drawn order to each customer instead of starting over; Clear
 * empties the list first. The save button turns `customers` into text and writes
 * `balance_<location>.txt` under `savePath`.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.IO;

public class BalanceGenerator : MonoBehaviour
{
    /// <summary>
    /// One row of the balance; GenerateBalanceString writes the numeric fields in the order they
    /// are declared, followed by the orders.
    /// </summary>
    [Serializable]
    public class GCustomer
    {
        public int Time;
        public int SmcType;
        public int SpawnPoint;
        public int InitMood;
        public int MaxMood;
        public int Luggage;
        public int MC;
        public int MCount;
        public List<string> Orders = new List<string>();
    }

    private const string Extention = ".txt";

    /// <summary>
    /// Joined to the file name with no separator, so it must end with a slash.
    /// </summary>
    [SerializeField] private string savePath = "Assets/GeneratedBalance/";
    [SerializeField] private Button createButton;
    [SerializeField] private Button saveButton;
    [SerializeField] private RectTransform customersContainer;
    [SerializeField] private InputField levelTime;
    [SerializeField] private InputField customersCount;
    [SerializeField] private CustomerInfo customerInfoPrefab;
    [SerializeField] private SmcGeneratorPanel smcGeneratorPanel;
    [SerializeField] private SmcGeneratorPanel spawnGeneratorPanel;
    [SerializeField] private FromToInputGenerator initMoodGenerator;
    [SerializeField] private FromToInputGenerator maxMoodGenerator;
    [SerializeField] private FromToInputGenerator ordersCountGenerator;
    [SerializeField] private OrdersGenerator ordersGenerator;
    [SerializeField] private List<GCustomer> customers = new List<GCustomer>();
    /// <summary>
    /// When a drawn order equals this string, the customer gets Luggage = 1.
    /// </summary>
    [SerializeField] private string luggageServiceExceptionString;

    /// <summary>
    /// Filled only by GenerateBalanceString, just before each save.
    /// </summary>
    private string balance;
    private List<CustomerInfo> customerInfos = new List<CustomerInfo>();

    internal Location CurrentLocation;


    private void Awake()
    {
        createButton.onClick.AddListener(GenerateListOfCustomers);
        saveButton.onClick.AddListener(SaveBalance);
    }

    private void GenerateBalanceString()
    {
        balance = string.Empty;
        foreach (var customer in customers)
        {
            // Eight tab-separated integers per customer. MC and MCount are never assigned here, so
            // customers made by GenerateListOfCustomers write 0 for both.
            balance += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t", customer.Time, customer.SmcType, customer.SpawnPoint, customer.InitMood, customer.MaxMood, customer.Luggage, customer.MC, customer.MCount);
            foreach (var order in customer.Orders)
            {
                balance += String.Format("{0}\t", order);
            }

            // Every order, the last one included, is followed by a tab, and each customer line
            // then ends with CRLF.
            balance += "\r\n";
        }
    }

    private void GenerateListOfCustomers()
    {
        // When customers already exist, pressing create only tops them up with one order each. No
        // new customers are made until Clear is called.
        if (customers.Count > 0)
        {
            UpdateCustomersOrders();
            return;
        }

        var count = int.Parse(customersCount.text);
        // Integer division spreads arrival times evenly. For example, a level time of 600 with 7
        // customers gives 85, so customers arrive at 0, 85, 170 and so on up to 510.
        var time = int.Parse(levelTime.text) / count;
        customers.Clear();
        for (int i = 0; i < count; i++)
        {
            var newCustomer = new GCustomer();
            newCustomer.Time = time * i;
            newCustomer.SmcType = smcGeneratorPanel.GetRandomValue();
            newCustomer.SpawnPoint = spawnGeneratorPanel.GetRandomValue();
            newCustomer.InitMood = initMoodGenerator.GetValue();
            newCustomer.MaxMood = maxMoodGenerator.GetValue();
            var ordersC = ordersCountGenerator.GetValue();
            for (int j = 0; j < ordersC; j++)
            {
                var order = ordersGenerator.GetOrderString();
                // Repeated or empty draws are skipped rather than retried, so a customer can end
                // up with fewer orders than ordersC.
                if (newCustomer.Orders.Contains(order) || order == string.Empty)
                    continue;

                newCustomer.Orders.Add(order);
                if (order == luggageServiceExceptionString)
                {
                    newCustomer.Luggage = 1;
                }
            }

            customers.Add(newCustomer);
        }

        UpdateCustomerContainer();
    }

    public void UpdateCustomersOrders()
    {
        foreach (var customer in customers)
        {
            var order = ordersGenerator.GetOrderString();
            if (customer.Orders.Contains(order) || order == string.Empty)
                continue;

            customer.Orders.Add(order);
            if (order == luggageServiceExceptionString)
            {
                customer.Luggage = 1;
            }
        }

        UpdateCustomerContainer();
    }

    private void UpdateCustomerContainer()
    {
        if (customerInfos.Count > 0)
        {
            foreach (var customerInfo in customerInfos)
            {
                Destroy(customerInfo.Go);
            }
            customerInfos.Clear();
        }

        foreach (var region in customers)
        {
            var scrollItem = Instantiate(customerInfoPrefab);
            scrollItem.Init(customersContainer, region);
            customerInfos.Add(scrollItem);
        }

        var cellGridLayout = customersContainer.GetComponent<GridLayoutGroup>();
        // Height assumes a single column. For example, a cell height of 40 with spacing 10 and 5
        // customers gives 250.
        customersContainer.sizeDelta = new Vector2(customersContainer.sizeDelta.x, (cellGridLayout.cellSize.y + cellGridLayout.spacing.y) * customers.Count);
    }

    private void SaveBalance()
    {
        var fileName = "balance_" + CurrentLocation;
        var fullPath = string.Format("{0}{1}{2}", savePath, fileName, Extention);
        Debug.LogFormat("Balance saved to path:'{0}'", fullPath);
        // Rebuilds the text from the current customers so the file matches the list at the moment
        // of saving.
        GenerateBalanceString();
        File.WriteAllText(fullPath, balance);
    }

    public void Clear()
    {
        if (customerInfos.Count > 0)
        {
            foreach (var customerInfo in customerInfos)
            {
                Destroy(customerInfo.Go);
            }
            customerInfos.Clear();
        }
        customers.Clear();
    }
}
