/*
 * One selectable service in the popup. Clicking it checks its own mark and reports the service to
 * the popup, which unchecks the rest.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServiceScrollItem : MonoBehaviour
{
    [SerializeField] private RectTransform rect;
    [SerializeField] private Button chooseButton;
    [SerializeField] private GameObject check;
    [SerializeField] private Text text;
    private ChooseOrdersPopup popup;
    internal Service Service;

    public void Init(RectTransform parent, ChooseOrdersPopup chooseOrdersPopup, Service serv)
    {
        Service = serv;
        rect.SetParent(parent);
        rect.localScale = Vector3.one;
        popup = chooseOrdersPopup;
        chooseButton.onClick.AddListener(Choose);
        text.text = serv.name;
        SetCheck(false);
    }

    public void Choose()
    {
        // Checks itself before notifying the popup, which skips this item when unchecking.
        SetCheck(true);
        popup.ServiceClick(this.Service);
    }

    public void SetCheck(bool show)
    {
        check.SetActive(show);
    }
}
