/*
 * Holds three callbacks set by Init and runs the matching one when its button handler is called. A
 * callback left unset makes that button do nothing.
 */
using System;
using ELRENOR;

public class BuyGamePopup : PopupBaseWindow
{
    private Action onButtonBuy;
    /// <summary>
    /// These two are public, unlike onButtonBuy, so callers can swap them after Init.
    /// </summary>
    public Action onButtonNo;
    public Action onButtonMoreLevels;

    public void Init(Action onBuy, Action onNo, Action onMoreLevels)
    {
        onButtonBuy = onBuy;
        onButtonNo = onNo;
        onButtonMoreLevels = onMoreLevels;
    }

    public void OnButtonBuyClicked()
    {
        if (onButtonBuy != null)
        {
            onButtonBuy();
        }
    }

    public void OnButtonNoClicked()
    {
        if (onButtonNo != null)
        {
            onButtonNo();
        }
    }

    public void OnButtonMoreLevelsClicked()
    {
        if (onButtonMoreLevels != null)
        {
            onButtonMoreLevels();
        }
    }
}
