/*
 * One chosen order in the list, with the percent field that OrdersGenerator uses as the order's
 * draw chance.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrderScrollItem : MonoBehaviour
{
    public Text Order;
    public InputField Percent;
    [SerializeField] private Button remove;
    [SerializeField] private RectTransform rect;
    private OrdersGenerator generator;

    public void Init(RectTransform parent, OrdersGenerator ordersGenerator, string order)
    {
        rect.SetParent(parent);
        rect.localScale = Vector3.one;
        generator = ordersGenerator;
        remove.onClick.AddListener(Remove);
        Order.text = order;
    }

    public void Remove()
    {
        // Unregisters the item first so later draws no longer see it, then destroys it.
        generator.RemoveItem(this);
        Destroy(gameObject);
    }
}
