/*
 * Lets the user pick the location that the balance is generated for. The choice sets
 * BalanceGenerator.CurrentLocation and updates the label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChooseLocationPanel : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private List<Location> locatios;
    [SerializeField] private BalanceGenerator generator;
    [SerializeField] private OrdersGenerator ordersGenerator;
    [SerializeField] private Text text;

    public void ChooseLocation(int index)
    {
        generator.CurrentLocation = locatios[index];
        text.text = locatios[index].name;
        panel.SetActive(false);
        // Chosen orders are built from a location's stations, so switching location discards them.
        ordersGenerator.ClearOrdersList();
    }

    public void OpenPanel()
    {
        panel.SetActive(true);
    }
}
