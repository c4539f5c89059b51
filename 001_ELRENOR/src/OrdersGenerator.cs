/*
 * Holds the list of chosen orders and draws from them. The add button opens ChooseOrdersPopup with
 * the balance info of the current location, and the popup calls AddOrder with the result.
 * BalanceGenerator calls GetOrderString once per order draw. Each item's percent field is its
 * chance of being drawn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OrdersGenerator : MonoBehaviour
{
    [SerializeField] private Button addOrder;
    [SerializeField] private ChooseOrdersPopup popup;
    [SerializeField] private RectTransform ordersContainer;
    [SerializeField] private OrderScrollItem orderScrollItemPrefab;
    [SerializeField] private List<LocationBalanceInfo> locationBalanceInfos;
    [SerializeField] private BalanceGenerator generator;
    private List<OrderScrollItem> orderScrollItems = new List<OrderScrollItem>();

    private void Awake()
    {
        addOrder.onClick.AddListener(ChooseOrder);
    }

    private void ChooseOrder()
    {
        // Matches by the location set in ChooseLocationPanel; an error is logged if the location
        // has no entry.
        var infos = locationBalanceInfos.Find((o) => o.Location == generator.CurrentLocation);
        if (infos == null)
        {
            Debug.LogErrorFormat("Can't find location {0}", generator.CurrentLocation);
            return;
        }
        popup.Init(this, infos);
    }

    public void AddOrder(string order)
    {
        var scrollItem = Instantiate(orderScrollItemPrefab);
        scrollItem.Init(ordersContainer, this, order);
        orderScrollItems.Add(scrollItem);

        var cellGridLayout = ordersContainer.GetComponent<GridLayoutGroup>();
        ordersContainer.sizeDelta = new Vector2(ordersContainer.sizeDelta.x, (cellGridLayout.cellSize.y + cellGridLayout.spacing.y) * orderScrollItems.Count);
    }

    public string GetOrderString()
    {
        if (orderScrollItems.Count < 1)
        {
            Debug.LogErrorFormat("You should choose orders ");
            return null;
        }
        
        // Weighted draw. The threshold drops by each item's percent, and the first item whose
        // threshold falls below the roll wins. For example, with 30 and 50, a roll above 0.7 picks
        // the first item, a roll in (0.2, 0.7] picks the second, and anything else falls through.
        // Unparsable percent text counts as 0.
        var random = Random.value;
        var anotherRandom = 1f;
        foreach (var item in orderScrollItems)
        {
            int percent;
            int.TryParse(item.Percent.text, out percent);
            anotherRandom -= percent / 100f;
            if (random > anotherRandom)
                return item.Order.text;
        }
        // Returned when the percents leave part of the range unclaimed; BalanceGenerator skips
        // empty strings.
        return string.Empty;
        
    }

    public void ClearOrdersList()
    {
        if (orderScrollItems.Count < 1)
        {
            return;
        }

        for (int i = 0; i < orderScrollItems.Count; i++)
        {
            Destroy(orderScrollItems[i].gameObject);
        }
        
        orderScrollItems.Clear();
    }

    public void RemoveItem(OrderScrollItem item)
    {
        orderScrollItems.Remove(item);
    }
}
