/*
 * One selectable station parameter in the popup. Clicking it checks its own mark and asks the
 * popup to list that station's services and uncheck the other stations.
 */
using UnityEngine;
using UnityEngine.UI;

public class StationParameterScrollItem : MonoBehaviour
{
    [SerializeField] private RectTransform rect;
    [SerializeField] private Button chooseButton;
    [SerializeField] private GameObject check;
    [SerializeField] private Text text;
    private ChooseOrdersPopup popup;
    internal StationParameters Parameters;

    public void Init(RectTransform parent, ChooseOrdersPopup chooseOrdersPopup, StationParameters stationParameters)
    {
        rect.SetParent(parent);
        rect.localScale = Vector3.one;
        popup = chooseOrdersPopup;
        chooseButton.onClick.AddListener(Choose);
        text.text = stationParameters.name;
        // The popup compares against this reference to tell which item was clicked.
        Parameters = stationParameters;
        SetCheck(false);
    }

    public void Choose()
    {
        // Marks itself first because StationParameterClick unchecks only the other items.
        SetCheck(true);
        popup.StationParameterClick(Parameters);
    }

    public void SetCheck(bool show)
    {
        check.SetActive(show);
    }
}
