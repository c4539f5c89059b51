using System.Collections.Generic;
using ELRENOR;
using LanriTec;
using UnityEngine;

/// <summary>
/// Keeps the Snapgram posts and which of them are unlocked. A post unlocks when its level raises
/// OnSnapgramPostUnlocked; the unlocked flags, the number of unlocked posts and the number of
/// posts not seen yet are saved through PlayerData, where the phone app button reads them.
/// </summary>
public class SnapgramManager : PersistentSingleton<SnapgramManager>
{
    private const string POSTS_PREFS_KEY = "Snapgram_post_key";
    private const string NEW_POSTS_PREFS_KEY = "Snapgram_new_posts_key";
    private const string POST_UNLOCKED_PREFS_KEY = "Snapgram_post_unlocked_";
    private const string LAST_APP_CONTENT_PREFS_KEY = "Last_app_content_key";

    [SerializeField]
    private List<SnapgramPostInfo> posts;

    void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.OnSnapgramPostUnlocked.AddListener(UnlockPost);
        }

        UpdateInfo();
    }

    void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public List<SnapgramPostInfo> GetAllPosts()
    {
        return posts;
    }

    /// <summary>
    /// Reads the unlocked flags of the current profile and saves how many posts are unlocked.
    /// </summary>
    public void UpdateInfo()
    {
        int unlockedCount = 0;
        for (int i = 0; i < posts.Count; i++)
        {
            posts[i].Unlocked = PlayerData.LoadInt(POST_UNLOCKED_PREFS_KEY + i, 0) == 1;
            if (posts[i].Unlocked)
            {
                unlockedCount++;
            }
        }
        PlayerData.SaveInt(POSTS_PREFS_KEY, unlockedCount);
    }

    public void ResetNewPostsCounter()
    {
        PlayerData.SaveInt(NEW_POSTS_PREFS_KEY, 0);
    }

    /// <summary>
    /// A level without a post, or whose post is already unlocked, changes nothing.
    /// </summary>
    private void UnlockPost(LevelBalancing level)
    {
        int index = posts.FindIndex(p => p.Level == level);
        if (index < 0 || posts[index].Unlocked)
        {
            return;
        }

        PlayerData.SaveInt(POST_UNLOCKED_PREFS_KEY + index, 1);
        PlayerData.SaveInt(NEW_POSTS_PREFS_KEY, PlayerData.LoadInt(NEW_POSTS_PREFS_KEY, 0) + 1);
        PlayerData.SaveString(LAST_APP_CONTENT_PREFS_KEY, PhonePopup.PhoneApp.Snapgram.ToString());
        UpdateInfo();

        GameEventSystem.Events.snapgramAnalytics.Invoke((index + 1).ToString());
    }
}
