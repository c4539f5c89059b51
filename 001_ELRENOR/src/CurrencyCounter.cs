/*
 * Shows the gold and diamond counts and refreshes them whenever the component is enabled. Gold
 * comes from the PlayerData key "PlayerMoney", defaulting to 0, and diamonds come from
 * ScoreSystem. The listeners are added within a context keyed to this component, and OnDisable
 * passes the same component to UnregisterFromAllEvents.
 */
using ELRENOR;
using TMPro;
using UnityEngine;

public class CurrencyCounter : PopupBaseWindow
{
    [SerializeField] private TextMeshProUGUI goldCountText;
    [SerializeField] private TextMeshProUGUI diamondsCountText;


    private void OnEnable()
    {
        Init();
        using (GameEventSystem.Context(this))
        {
            // Closing the shop refreshes both counts, while a change in diamonds refreshes only
            // the diamond text.
            GameEventSystem.Events.closeOfShop.AddListener(Init);
            GameEventSystem.Events.diamondsCountChanged.AddListener(() => SetDiamondsText(ScoreSystem.GetAvailableDiamonds()));
        }
    }

    private void Init()
    {
        int intValue = PlayerData.LoadInt("PlayerMoney", 0);
        SetGoldText(intValue.ToString());
        SetDiamondsText(ScoreSystem.GetAvailableDiamonds());
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void SetGoldText(string score)
    {
        goldCountText.text = score;
    }

    private void SetDiamondsText(int count)
    {
        diamondsCountText.text = count.ToString();
    }

}
