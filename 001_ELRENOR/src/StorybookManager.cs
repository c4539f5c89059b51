using System.Collections.Generic;
using ELRENOR;
using LanriTec;
using UnityEngine;

/// <summary>
/// Keeps the Storybook posts, one per reputation tier. Each completed tier raises
/// OnStorybookPostUnlocked and unlocks the post of that tier; the number of unlocked posts and the
/// number not seen yet are saved through PlayerData, where the phone app button reads them.
/// </summary>
public class StorybookManager : PersistentSingleton<StorybookManager>
{
    private const string POSTS_PREFS_KEY = "Storybook_post_key";
    private const string NEW_POSTS_PREFS_KEY = "Storybook_new_posts_key";
    private const string LAST_APP_CONTENT_PREFS_KEY = "Last_app_content_key";

    [SerializeField]
    private List<StorybookPostInfo> posts;

    void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.OnStorybookPostUnlocked.AddListener(UnlockPost);
        }

        UpdateInfo();
    }

    void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public List<StorybookPostInfo> GetAllPosts()
    {
        return posts;
    }

    /// <summary>
    /// With n tiers completed, the posts of tiers 0 to n-1 are unlocked.
    /// </summary>
    public void UpdateInfo()
    {
        int completedTiers = PlayerData.LoadInt(POSTS_PREFS_KEY, 0);
        foreach (var post in posts)
        {
            post.Unlocked = post.SmcIndex < completedTiers;
        }
    }

    private void UnlockPost(string dontCare)
    {
        int completedTiers = PlayerData.LoadInt(POSTS_PREFS_KEY, 0) + 1;
        PlayerData.SaveInt(POSTS_PREFS_KEY, completedTiers);
        PlayerData.SaveInt(NEW_POSTS_PREFS_KEY, PlayerData.LoadInt(NEW_POSTS_PREFS_KEY, 0) + 1);
        PlayerData.SaveString(LAST_APP_CONTENT_PREFS_KEY, PhonePopup.PhoneApp.Storybook.ToString());
        UpdateInfo();

        GameEventSystem.Events.storybookAnalytics.Invoke(completedTiers.ToString());
    }
}
