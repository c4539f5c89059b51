using System.Collections.Generic;
using ELRENOR;
using LanriTec;
using UnityEngine;

/// <summary>
/// Keeps the Twinkle chats and which of them are unlocked. A cinematic unlocks a chat by its id
/// through OnTwinkleChatUnlocked. Each chat's state is saved through PlayerData (0 locked, 1 read,
/// 2 new), with the number of unlocked chats and of new ones, which the phone app button reads.
/// </summary>
public class TwinkleManager : PersistentSingleton<TwinkleManager>
{
    private const string CHATS_PREFS_KEY = "Twinkle_chat_key";
    private const string NEW_CHATS_PREFS_KEY = "Twinkle_new_chats_key";
    private const string CHAT_STATE_PREFS_KEY = "Twinkle_chat_state_";
    private const string LAST_APP_CONTENT_PREFS_KEY = "Last_app_content_key";

    private const int CHAT_LOCKED = 0;
    private const int CHAT_READ = 1;
    private const int CHAT_NEW = 2;

    [SerializeField]
    private List<TwinkleChat> chats;

    private List<TwinkleChat> unlockedChats = new List<TwinkleChat>();

    void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.OnTwinkleChatUnlocked.AddListener(UnlockChat);
        }

        UpdateInfo();
    }

    void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    /// <summary>
    /// Reads the chat states of the current profile and saves how many chats are unlocked.
    /// </summary>
    public void UpdateInfo()
    {
        unlockedChats = chats.FindAll(c => GetState(c) != CHAT_LOCKED);
        PlayerData.SaveInt(CHATS_PREFS_KEY, unlockedChats.Count);
    }

    /// <summary>
    /// The unlocked chats that correspondent takes part in, as the hero of the chat or the other
    /// side of one of its dialogs, in the order of the list.
    /// </summary>
    public List<TwinkleChat> GetUnlockedChats(TwinkleCorrespondent.TwinkleCorrespondentName correspondent)
    {
        return unlockedChats.FindAll(c => c.HeroCorrespondent.Name == correspondent
            || c.Dialogs.Exists(d => d.OtherCorrespondent.Name == correspondent));
    }

    /// <summary>
    /// Whether a chat of which correspondent is the hero was unlocked since the chats were last
    /// read.
    /// </summary>
    public bool HasNewChats(TwinkleCorrespondent.TwinkleCorrespondentName correspondent)
    {
        return unlockedChats.Exists(c => c.HeroCorrespondent.Name == correspondent && GetState(c) == CHAT_NEW);
    }

    /// <summary>
    /// Marks every new chat read.
    /// </summary>
    public void ResetNewChatsCounter()
    {
        PlayerData.SaveInt(NEW_CHATS_PREFS_KEY, 0);
        foreach (var chat in unlockedChats)
        {
            PlayerData.SaveInt(CHAT_STATE_PREFS_KEY + chat.Id, CHAT_READ);
        }
    }

    /// <summary>
    /// An unknown id is reported; a chat already unlocked changes nothing.
    /// </summary>
    private void UnlockChat(string chatId)
    {
        var chat = chats.Find(c => c.Id == chatId);
        if (chat == null)
        {
            Debug.LogError("TwinkleManager: no chat with id " + chatId);
            return;
        }
        if (GetState(chat) != CHAT_LOCKED)
        {
            return;
        }

        PlayerData.SaveInt(CHAT_STATE_PREFS_KEY + chatId, CHAT_NEW);
        PlayerData.SaveInt(NEW_CHATS_PREFS_KEY, PlayerData.LoadInt(NEW_CHATS_PREFS_KEY, 0) + 1);
        PlayerData.SaveString(LAST_APP_CONTENT_PREFS_KEY, PhonePopup.PhoneApp.Twinkle.ToString());
        UpdateInfo();
    }

    private int GetState(TwinkleChat chat)
    {
        return PlayerData.LoadInt(CHAT_STATE_PREFS_KEY + chat.Id, CHAT_LOCKED);
    }
}
