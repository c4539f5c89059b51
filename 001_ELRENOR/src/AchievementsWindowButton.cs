/*
 * Opens the achievements window through the popup manager when pressed.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsWindowButton : MonoBehaviour
{
    public void OnPressed()
    {
        PopupManager.PopWindow(PopupManager.popupList.achievementsWindow);
    }
}
