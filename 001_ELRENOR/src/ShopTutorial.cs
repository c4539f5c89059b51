using UnityEngine;

/// <summary>
/// Balloons of the shop's first visit: one points at the tutorial upgrade until it is picked, then
/// one points at the play button.
/// </summary>
public class ShopTutorial : MonoBehaviour
{
    [SerializeField] private UITutorialBalloon upgradeBalloon;
    [SerializeField] private UITutorialBalloon playButtonBalloon;

    public void Initialize(BuyUpgradeTabbedPopup popup)
    {
        if (upgradeBalloon)
            upgradeBalloon.Init();
    }

    public void CloseUpgradeBalloon()
    {
        if (upgradeBalloon)
            upgradeBalloon.Close();
    }

    public void ShowPlayButtonBalloon()
    {
        if (playButtonBalloon)
            playButtonBalloon.Init();
    }
}
