using UnityEngine;

/// <summary>
/// Overlay laid over an achievement not yet unlocked; the achievements window holds its prefab.
/// </summary>
public class AchievementLockedOverlay : MonoBehaviour
{
}
