/*
 * Popup window subclass that holds one AchievementLockedOverlay reference, serialized so it can be
 * assigned in the Unity inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.Events;

public class AchievementsWindow : ELRENOR.PopupBaseWindow
{
    [SerializeField]
    public AchievementLockedOverlay achievementLockedPrefab;
}
