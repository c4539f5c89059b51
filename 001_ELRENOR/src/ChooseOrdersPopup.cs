/*
 * Two-step picker for one order. Init shows the station parameters of a location. Clicking one
 * lists its services through RefillServices, and clicking a service records it. The add button
 * joins both names as `station.service` and hands the result to OrdersGenerator. The scroll items
 * call back into StationParameterClick and ServiceClick, and those methods uncheck every other
 * item so only one of each kind stays checked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChooseOrdersPopup : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private Button addButton;
    [SerializeField] private Button closeButton;
    [SerializeField] private RectTransform stationParametersContainer;
    [SerializeField] private RectTransform servicesContainer;
    [SerializeField] private ServiceScrollItem serviceScrollItemPrefab;
    [SerializeField] private StationParameterScrollItem stationParametersPrefab;

    private OrdersGenerator generator;
    private LocationBalanceInfo balanceInfo;
    private StationParameters currentParameters;
    private Service currentService;
    private List<StationParameterScrollItem> spItems = new List<StationParameterScrollItem>();
    private List<ServiceScrollItem> serviceItems = new List<ServiceScrollItem>();

    public void Init(OrdersGenerator ordersGenerator, LocationBalanceInfo locationBalanceInfo)
    {
        ClearPopup();
        generator = ordersGenerator;
        balanceInfo = locationBalanceInfo;
        panel.SetActive(true);
        FillStationParameters();

        // Init runs every time the popup opens, so old listeners are removed to keep AddOrder from
        // firing more than once per click.
        addButton.onClick.RemoveAllListeners();
        addButton.onClick.AddListener(AddOrder);

        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(Close);
    }

    private void Close()
    {
        panel.SetActive(false);
    }

    private void ClearPopup()
    {
        foreach (var item in spItems)
        {
            Destroy(item.gameObject);
        }

        foreach (var item in serviceItems)
        {
            Destroy(item.gameObject);
        }

        spItems.Clear();
        serviceItems.Clear();
    }

    public void FillStationParameters()
    {
        if (spItems.Count > 1)
        {
            foreach (var stationParametrs in spItems)
                Destroy(stationParametrs.gameObject);
            spItems.Clear();
        }

        foreach (var stationParametrs in balanceInfo.StationParameterses)
        {
            var scrollItem = Instantiate(stationParametersPrefab);
            scrollItem.Init(stationParametersContainer, this, stationParametrs);
            spItems.Add(scrollItem);
        }

        var cellGridLayout = stationParametersContainer.GetComponent<GridLayoutGroup>();
        // Sizes the container for one column: (cell height + spacing) times the number of items.
        stationParametersContainer.sizeDelta = new Vector2(stationParametersContainer.sizeDelta.x, (cellGridLayout.cellSize.y + cellGridLayout.spacing.y) * spItems.Count);
    }

    public void RefillServices(StationParameters parameters)
    {
        if (serviceItems.Count > 0)
        {
            foreach (var stationParametrs in serviceItems)
                Destroy(stationParametrs.gameObject);
            serviceItems.Clear();
        }

        // Each click on a station replaces the whole service list with that station's services.
        foreach (var serv in parameters.services)
        {
            var scrollItem = Instantiate(serviceScrollItemPrefab);
            scrollItem.Init(servicesContainer, this, serv);
            serviceItems.Add(scrollItem);
        }

        var cellGridLayout = servicesContainer.GetComponent<GridLayoutGroup>();
        servicesContainer.sizeDelta = new Vector2(servicesContainer.sizeDelta.x, (cellGridLayout.cellSize.y + cellGridLayout.spacing.y) * serviceItems.Count);
    }

    public void StationParameterClick(StationParameters parameters)
    {
        currentParameters = parameters;
        RefillServices(currentParameters);
        // The clicked item checks itself in Choose, so here only the other items are unchecked.
        foreach (var spItem in spItems)
        {
            if (spItem.Parameters == parameters)
                continue;

            spItem.SetCheck(false);
        }
    }

    public void ServiceClick(Service service)
    {
        currentService = service;

        foreach (var serviceItem in serviceItems)
        {
            if (serviceItem.Service == service)
                continue;
            serviceItem.SetCheck(false);
        }
    }

    private void AddOrder()
    {
        // Nothing is added until both a station and a service have been picked.
        if (currentParameters == null || currentService == null)
            return;
        // For example, station "Bar" with service "Tea" gives the order "Bar.Tea".
        var order = string.Format("{0}.{1}", currentParameters.name, currentService.name);
        generator.AddOrder(order);
        panel.SetActive(false);
    }
}
