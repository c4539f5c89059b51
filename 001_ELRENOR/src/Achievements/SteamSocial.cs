/*
 * Adapts Steam user stats and achievements to Unity's ISocialPlatform interface. Each achievement
 * definition gets an AchievementStat record that holds its Steam stat value and unlocked flag.
 * ReportProgress and LoadAchievementDescriptions only edit these records and raise flags on a
 * hidden, persistent SteamUpdater component. That component's per-frame coroutine makes the actual
 * Steam requests and pumps SteamAPI.RunCallbacks. Results return through the registered Callback
 * handlers, which rebuild or resync the records and answer a pending description request. The stat
 * list starts empty and is filled only when a stats request succeeds; leaderboards, scores, users
 * and friends throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using Object = UnityEngine.Object;

namespace Achievements
{
    internal class SteamSocial : ISocialPlatform, IResetable
    {
        private readonly AchievementsDirectory achievementsDirectory;

        /// <summary>
        /// Created on first access of localUser and reused after that.
        /// </summary>
        private ILocalUser _localUser;
        private readonly CGameID gameID;
        private readonly List<AchievementStat> stats;
        private readonly SteamUpdater updater;

        /// <summary>
        /// Kept in fields so each Callback object, and with it its registered handler, stays
        /// referenced for as long as this instance lives.
        /// </summary>
        private Callback<UserStatsReceived_t> userStatsReceived;
        private Callback<UserStatsStored_t> userStatsStored;
        private Callback<UserAchievementStored_t> userAchievementStored;
        private Callback<GameOverlayActivated_t> m_GameOverlayActivated;

        /// <summary>
        /// Holds the caller of LoadAchievementDescriptions that is still waiting; non-null means a
        /// request is in flight, and only one may be pending at a time.
        /// </summary>
        private Action<IAchievementDescription[]> achievementDescriptionLoadedCallback;
        /// <summary>
        /// Pause state recorded when the overlay opens, so closing the overlay unpauses only a game
        /// that this class paused.
        /// </summary>
        private bool wasPaused;

        public SteamSocial(AchievementsDirectory directory)
        {
            // Construction is refused before SteamManager reports initialization, because the next
            // lines call SteamUtils and register Steam callbacks.
            if (!SteamManager.Initialized)
            {
                throw new Exception("SteamManager not initialized");
            }

            achievementsDirectory = directory;
            // Only reserves capacity; the list stays empty until OnUserStatsReceived adds one
            // record per definition.
            stats = new List<AchievementStat>(achievementsDirectory.achievementsDefinitions.Length);
            gameID = new CGameID(SteamUtils.GetAppID());

            if ((ulong) gameID == 480)
            {
                throw new Exception("Shit, wrong gameID!");
            }

            userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            userStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            userAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);

            // The updater sits on its own new GameObject that is kept across scene loads, so stat
            // writes and callback pumping go on after a scene change.
            updater = new GameObject().AddComponent<SteamUpdater>();
            Object.DontDestroyOnLoad(updater.gameObject);

            // Hands the updater this same list instance, so records edited here are exactly what
            // the updater writes to Steam.
            updater.stats = stats;
        }

        private void OnGameOverlayActivated(GameOverlayActivated_t param)
        {
            // A nonzero m_bActive means the overlay opened. Example: if the game is running when
            // the overlay opens, it is paused, then unpaused on close; if it was already paused,
            // neither open nor close changes it.
            if (param.m_bActive != 0)
            {
                wasPaused = TimeManager.IsPaused;
                if (!wasPaused)
                {
                    TimeManager.IsPaused = true;
                }
            }
            else
            {
                if (!wasPaused)
                {
                    TimeManager.IsPaused = false;
                }
            }
        }

        private void OnAchievementStored(UserAchievementStored_t param)
        {
            // Callbacks for any other game ID are ignored.
            if ((ulong) gameID != param.m_nGameID)
            {
                return;
            }

            // Zero max progress marks a full unlock; otherwise the callback only reports
            // intermediate progress.
            if (param.m_nMaxProgress == 0)
            {
                Debug.Log($"Achievement '{param.m_rgchAchievementName}' unlocked!");
            }
            else
            {
                Debug.Log(
                    $"Achievement '{param.m_rgchAchievementName}' progress callback, ({param.m_nCurProgress},{param.m_nMaxProgress})");
            }
        }

        private void OnUserStatsStored(UserStatsStored_t param)
        {
            if ((ulong) gameID != param.m_nGameID)
            {
                return;
            }

            if (param.m_eResult == EResult.k_EResultOK)
            {
                Debug.Log("StoreStats - success");
            }
            else if (param.m_eResult == EResult.k_EResultInvalidParam)
            {
                Debug.Log("StoreStats - some failed to validate");
                // One or more stats we set broke a constraint. They've been reverted,
                // and we should re-iterate the values now to keep in sync.

                foreach (var stat in stats)
                {
                    // Reads each record's stat value and unlocked flag back from Steam,
                    // overwriting local values; a failed read is logged and the loop continues.
                    if (!SteamUserStats.GetStat(stat.statId, out stat.currentStatValue))
                    {
                        Debug.LogWarning($"Could not sync {stat.statId}");
                    }

                    if (!SteamUserStats.GetAchievement(stat.definition.name, out stat.unlocked))
                    {
                        Debug.LogWarning($"Could not sync {stat.definition.name}");
                    }
                }
            }
            else
            {
                Debug.Log($"StoreStats - failed, {param.m_eResult}");
            }
        }

        /// <summary>
        /// Rebuilds every stat from Steam when the request succeeded and then answers any pending
        /// LoadAchievementDescriptions request.
        /// </summary>
        private void OnUserStatsReceived(UserStatsReceived_t param)
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            if (param.m_nGameID != (ulong) gameID)
            {
                return;
            }

            // The list is rebuilt only on success; on failure the old records stay as they were,
            // but descriptions are still built and any pending caller is still answered.
            if (param.m_eResult == EResult.k_EResultOK)
            {
                // Replacing every record discards their justUnlocked flags.
                stats.Clear();
                foreach (var achievementDefinition in achievementsDirectory.achievementsDefinitions)
                {
                    // The record's statId is "Stat" plus the definition name, so a definition
                    // named "Walker" reads the stat "StatWalker".
                    var stat = new AchievementStat(achievementDefinition);
                    stats.Add(stat);

                    if (!SteamUserStats.GetStat(stat.statId, out stat.currentStatValue))
                    {
                        Debug.LogWarning($"{stat.statId}: could not get value.");
                    }

                    if (!SteamUserStats.GetAchievement(achievementDefinition.name, out stat.unlocked))
                    {
                        Debug.LogWarning($"{achievementDefinition.name}: could not get value");
                    }
                }
            }
            else
            {
                Debug.LogWarning($"RequestCurrentStats - failed, {param.m_eResult}");
            }

            // Built from the directory rather than from stats, so the array always has one entry
            // per definition even when the request failed. An achievement counts as hidden only
            // when its "hidden" display attribute is exactly "1".
            IAchievementDescription[] achievementDescriptions =
                new IAchievementDescription[achievementsDirectory.achievementsDefinitions.Length];
            for (var i = 0; i < achievementDescriptions.Length; i++)
            {
                var a = achievementsDirectory.achievementsDefinitions[i];

                achievementDescriptions[i] = new AchievementDescription(
                    a.name,
                    SteamUserStats.GetAchievementDisplayAttribute(a.name, "name"),
                    a.image ? a.image.texture : null,
                    SteamUserStats.GetAchievementDisplayAttribute(a.name, "desc"),
                    SteamUserStats.GetAchievementDisplayAttribute(a.name, "desc"),
                    SteamUserStats.GetAchievementDisplayAttribute(a.name, "hidden") == "1",
                    0);
            }

            // Nothing is waiting when this stats request was not started by
            // LoadAchievementDescriptions.
            if (achievementDescriptionLoadedCallback == null)
            {
                return;
            }
            // The pending field is cleared before the call, so the callback itself may start a new
            // LoadAchievementDescriptions without hitting the "already pending" exception.
            var tmpCallback = achievementDescriptionLoadedCallback;
            achievementDescriptionLoadedCallback = null;
            
            tmpCallback(achievementDescriptions);
        }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            throw new NotSupportedException();
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            // The lookup is by definition name; before the first successful stats receive the list
            // is empty, so every report fails here.
            AchievementStat stat = stats.Find(s => s.definition.name == achievementID);

            if (stat == null)
            {
                Debug.LogError("Could not find " + achievementID + " on steam platform");
                callback(false);
                return;
            }
            
            // Progress is a percentage of occurenceCount, truncated to int. Example:
            // occurenceCount 50 and progress 37.5 give 50*37.5/100 = 18.75, so 18 is reported.
            var reportStatValue = (int)(stat.definition.occurenceCount* progress / 100);

            // A lower value is never sent, so the Steam stat only grows; the caller is still told
            // true. An equal value passes this check and is written again.
            if (reportStatValue < stat.currentStatValue)
            {
                Debug.Log($"Steam progress is at least as great as {reportStatValue} not reporting it.  Current stat value is {stat.currentStatValue}");
                callback(true);
                return;
            }
            
            // Only raises a flag; on its next frame the updater writes every stat and calls
            // StoreStats.
            updater.updateStats = true;
            stat.currentStatValue = reportStatValue;
            // Reaching occurenceCount (for example progress 100) marks a pending unlock for the
            // updater; unlocked itself changes only when values are read back from Steam.
            if (!stat.unlocked && reportStatValue>= stat.definition.occurenceCount)
            {
                Debug.Log("Unlocking " + stat.definition.name);
                stat.justUnlocked = true;
                updater.updateAchievements = true;
            }

            callback(true);
        }

        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            if (achievementDescriptionLoadedCallback != null)
            {
                throw new Exception("A request is already pending");
            }

            // The updater sends the request; OnUserStatsReceived later answers the stored
            // callback.
            updater.requestStat = true;
            achievementDescriptionLoadedCallback = callback;
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            // Built synchronously from the cached records. Percent complete is
            // value*100/occurenceCount, so 18 of 50 gives 36.0; the date is the time of this call.
            var achievements = new IAchievement[stats.Count];
            for (int i = 0; i < achievements.Length; i++)
            {
                AchievementStat stat = stats[i];
                achievements[i] = new Achievement(stat.definition.name, (stat.currentStatValue*100.0)/ stat.definition.occurenceCount, stat.unlocked, false, DateTime.Now);
            }

            callback(achievements);
        }

        public IAchievement CreateAchievement()
        {
            throw new NotSupportedException();
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            throw new NotSupportedException();
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            throw new NotSupportedException();
        }

        public ILeaderboard CreateLeaderboard()
        {
            throw new NotSupportedException();
        }

        public void ShowAchievementsUI()
        {}

        public void ShowLeaderboardUI()
        {
            throw new NotSupportedException();
        }

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            // Authentication always reports success; a null callback is simply skipped.
            if (callback == null)
            {
                return;
            }
            callback(true);
        }

        public void Authenticate(ILocalUser user, Action<bool, string> callback)
        {
            // Wraps the two-argument callback and passes the user's userName as its string.
            Authenticate(user, success => callback(success, user.userName));
        }

        public void LoadFriends(ILocalUser user, Action<bool> callback)
        {
            throw new NotSupportedException();
        }

        public void LoadScores(ILeaderboard board, Action<bool> callback)
        {
            throw new NotSupportedException();
        }

        public bool GetLoading(ILeaderboard board)
        {
            throw new NotSupportedException();
        }

        public ILocalUser localUser => _localUser??(_localUser=GetLocaUser());

        #region Truc

        /// <summary>
        /// Takes the Steam persona name at construction. No other property is assigned in this
        /// class, so each keeps its default value; authentication and friend loading go back to the
        /// owning platform.
        /// </summary>
        class SteamLocalUser : ILocalUser
        {
            private readonly ISocialPlatform myPlatform;

            internal SteamLocalUser(ISocialPlatform myPlatform)
            {
                this.myPlatform = myPlatform;
                userName = SteamFriends.GetPersonaName();
            }

            public string userName {
                get;
                private set;
            }
            public string id {
                get;
                private set;
            }
            public bool isFriend {
                get;
                private set;
            }
            public UserState state {
                get;
                private set;
            }
            public Texture2D image {
                get;
                private set;
            }

            public void Authenticate(Action<bool> callback) {
                myPlatform.Authenticate(this, callback);
            }

            public void Authenticate(Action<bool, string> callback) {
                myPlatform.Authenticate(this, callback);
            }

            public void LoadFriends(Action<bool> callback) {
                myPlatform.LoadFriends(this, callback);
            }

            public IUserProfile[] friends {
                get;
                private set;
            }
            public bool authenticated {
                get;
                private set;
            }
            public bool underage {
                get;
                private set;
            }

        }


        private ILocalUser GetLocaUser()
        {
            return new SteamLocalUser(this);
        }

        /// <summary>
        /// Mutable record for one definition: currentStatValue and unlocked mirror Steam, and
        /// justUnlocked marks an unlock the updater still has to send.
        /// </summary>
        class AchievementStat
        {
            public readonly string statId;
            public readonly AchievementDefinition definition;
            public bool unlocked;
            public bool justUnlocked;
            public int currentStatValue;

            public AchievementStat(AchievementDefinition achievement)
            {
                this.statId = "Stat" + achievement.name;
                this.definition = achievement;
            }
        }

        class SteamUpdater : MonoBehaviour
        {
            void Awake()
            {
                // StartCoroutine runs the loop up to its first yield inside AddComponent, before
                // stats is assigned; all flags are false then, so that pass never touches stats.
                StartCoroutine(UpdateSteam());
            }

            public List<AchievementStat> stats { get; set; }
            public bool requestStat { get; set; }

            public bool updateAchievements { get; set; }

            public bool updateStats { get; set; }
            /// <summary>
            /// Runs once per frame. Each flag is cleared only when its Steam call reports success,
            /// so a failed call is retried on the next frame.
            /// </summary>
            IEnumerator UpdateSteam()
            {
                while (true)
                {
                    if (requestStat)
                    {
                        // A false return from RequestCurrentStats leaves the flag set, so the
                        // request is retried.
                        requestStat = !SteamUserStats.RequestCurrentStats();
                    }
                    if (updateAchievements)
                    {
                        var resultTrue = true;
                        foreach (var stat in stats)
                        {
                            // justUnlocked is not cleared here; a failed SetAchievement on any
                            // record keeps updateAchievements set and repeats the whole pass.
                            if (stat.justUnlocked && !stat.unlocked)
                            {
                                Debug.Log($"Unlocking achievement {stat.definition.name}");
                                resultTrue &= SteamUserStats.SetAchievement(stat.definition.name);
                            }
                        }
                        updateAchievements = !resultTrue;
                        
                        Debug.Log($"Updating achievements result {updateAchievements}");
                    }

                    if (updateStats)
                    {
                        foreach (var stat in stats)
                        {
                            // Every stat is written, not only changed ones; StoreStats then
                            // commits them, and its outcome arrives later in OnUserStatsStored.
                            SteamUserStats.SetStat(stat.statId, stat.currentStatValue);
                        }
                        updateStats = !SteamUserStats.StoreStats();
                        
                        Debug.Log($"Updating stats result {updateStats}");
                    }

                    // Dispatches pending Steam callbacks, so the handlers above run inside this
                    // coroutine on Unity's main loop.
                    SteamAPI.RunCallbacks();
                    yield return null;
                }
            }

        }
        #endregion

        public void Reset()
        {
            // Passing true also clears achievements on Steam; the local records are not changed
            // here.
            SteamUserStats.ResetAllStats(true);
        }
    }
}
