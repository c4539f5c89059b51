using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

public class LevelCustomerList : ELRENORMono
{
    /// <summary>
    /// Edit this nested enum to make custom level customers and have them show up properly in the customer dropdown in various editors
    /// </summary>
    public enum OfficeCustomerModel
    {
        Donald,
        Gabriel,
        Charlie,
        Sandra,
        Customer2B,
        Customer2C,
        Customer9A,
        Customer9B,
        Jennifer,
        Tyler
    }

    public List<CustomerParameters> customerList;

    [SerializeField]
    public CustomerConstraint balancingConstraint;
}
