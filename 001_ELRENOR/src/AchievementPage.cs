using Achievements;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A page of the achievement book, showing the achievement of the same index. The viewer gives it
/// the lock image of its side of the book: the image stays over the page while the achievement is
/// not completed, and fades away the first time the page is seen completed.
/// </summary>
public class AchievementPage : MonoBehaviour
{
    [SerializeField] float unlockFadeTime = 1f;

    [HideInInspector] public int pageIndex;
    [HideInInspector] public Image pageLockImage;

    public void Animate()
    {
        var tracker = AchievementsTracker.GetInstance();
        // Positions are 1-based.
        var definition = tracker.GetAchievementByPosition(pageIndex + 1);
        bool completed = definition != null && definition.Completed;

        var color = pageLockImage.color;
        pageLockImage.color = new Color(color.r, color.g, color.b, completed ? 0f : 1f);

        if (completed && tracker.IsAchievementPageUnseen(pageIndex))
        {
            PlayerData.SaveInt("HasSeenAchievementPage_" + pageIndex, 1);
            GameEventSystem.Events.achievementPageUnlocked.Invoke(definition);

            pageLockImage.color = new Color(color.r, color.g, color.b, 1f);
            LeanTween.alpha(pageLockImage.rectTransform, 0f, unlockFadeTime);
        }
    }
}
