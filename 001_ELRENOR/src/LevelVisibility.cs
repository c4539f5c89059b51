using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows its object only in some levels of its location: from a level number on, and not in the
/// levels listed. ApplyAllVisibilitiesFor sets every one of them for a level.
/// </summary>
public class LevelVisibility : MonoBehaviour
{
    /// <summary>
    /// Every LevelVisibility that has woken, hidden ones included, so a hidden object can be shown
    /// again.
    /// </summary>
    private static readonly List<LevelVisibility> all = new List<LevelVisibility>();

    [SerializeField]
    private int visibleFromLevel;

    [SerializeField]
    private List<LevelBalancing> hiddenInLevels = new List<LevelBalancing>();

    private void Awake()
    {
        all.Add(this);
    }

    private void OnDestroy()
    {
        all.Remove(this);
    }

    public bool ShouldHide(LevelBalancing level)
    {
        if (level == null)
        {
            return false;
        }

        return level.levelNumber < visibleFromLevel || hiddenInLevels.Contains(level);
    }

    public static void ApplyAllVisibilitiesFor(LevelBalancing level)
    {
        foreach (LevelVisibility visibility in all)
        {
            visibility.gameObject.SetActive(!visibility.ShouldHide(level));
        }
    }
}
