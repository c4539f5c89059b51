/*
 * Keeps one lazily created tracker that links the achievement definitions in the directory asset
 * to social platforms. A Steam platform is added when the Steam manager is initialized, and a
 * local platform that stores progress as floats in PlayerData is always added. For each platform
 * the chain runs authentication, then description loading, then achievement loading, and only for
 * the local platform each definition is handed its matching achievement to track. Progress reports
 * go out to every registered platform, and cheat-menu functions unlock, progress, reset or print
 * achievements. Per-platform descriptions, achievements, ID mapping and debug color live in a
 * dictionary keyed by the platform's concrete type.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Achievements
{
    public class AchievementsTracker
    {
        /// <summary>
        /// Overwritten with the debug color of whichever platform GetPlatformData last looked up.
        /// </summary>
        private static Color logColor = Color.magenta;
        AchievementsDirectory directory;
        List<ISocialPlatform> socialPlatforms;
        Dictionary<Type, PlatformData> platformsData;
        private static AchievementsTracker _instance;
        /// <summary>
        /// Static scratch value holding the ID being matched in ProcessAchievements; the Array.Find
        /// lambda reads it instead of a local.
        /// </summary>
        private static string idToUse;
        /// <summary>
        /// Gates Log output; the cheat toggle flips it, and CheatLog still shows its messages when
        /// it is off.
        /// </summary>
        private static bool displayAchievementsMessage = true;


        /// <summary>
        /// Per-platform state: the mapper from a definition to that platform's achievement ID, plus
        /// the description and achievement arrays, which stay null until the matching load
        /// callbacks store them.
        /// </summary>
        class PlatformData
        {
            public readonly Func<AchievementDefinition, string> GetIDForPlatform;
            public IAchievementDescription[] achievementDescriptions;
            public IAchievement[] achievements;
            public readonly Color debugColor;

            public PlatformData(Func<AchievementDefinition, string> getID, Color debugColor)
            {
                this.debugColor = debugColor;
                GetIDForPlatform = getID;
            }
        }

        /// <summary>
        /// Private, so GetInstance is the only way to get a tracker. It subscribes to profile
        /// changes, throws when no directory asset exists, registers platforms and starts
        /// authentication on each. For the local platform every callback fires synchronously, so
        /// its whole authenticate, describe, load and track chain finishes before the constructor
        /// returns.
        /// </summary>
        AchievementsTracker()
        {
            using (var c = GameEventSystem.Context(this))
            {

                EventHolder events = c;
                events.onProfileSelected.AddListener(OnProfileChanged);

            }


            Log("Creating achievement tracker");
            directory = ScriptableObjectSingleton<AchievementsDirectory>.Instance;
            if (!directory) { throw new Exception("No Achievement directory found"); }


            platformsData = new Dictionary<Type, PlatformData>();



            // Steam is registered only when its manager reports initialized; both platforms use
            // the definition's asset name as the achievement ID.
            if (SteamManager.Initialized)
            {
                Debug.Log("Adding steam  Social");
                AddPlatform(new SteamSocial(directory),
                    a => a.name,
                    new Color(1.0f, 0.75f, 0f));
            }

            else
            {
                Log("SteamManager not initialized");
            }

            // Added last, so the backward loop below authenticates it first.
            AddPlatform(new PersistentLocalSocial(directory), a => a.name, Color.cyan);

            // An exception from one platform's authentication ends the loop, so platforms earlier
            // in the list are not authenticated; the exception is only logged.
            try
            {
                int i = socialPlatforms.Count;
                while (--i >= 0)
                {
                    ISocialPlatform platform = socialPlatforms[i];

                    Log("Authenticating player on platform " + platform.GetType());
                    platform.localUser.Authenticate(
                        (b, s) => { ProcessAuthentication(platform, b, s); }
                        );
                }
            }
            catch (Exception e)
            {
                Log("Something went wrong " + e.Message);
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// The menu label comes from ShowDAM and names what the next toggle will do: HIDE while
        /// messages are shown, SHOW while they are hidden.
        /// </summary>
        [CheatFunction(CheatCategory.Data, true, CustomMenuDisplay = nameof(ShowDAM))]
        static void ToggleAchievementMessages()
        {
            displayAchievementsMessage = !displayAchievementsMessage;

        }

        private static string ShowDAM()
        {
            return displayAchievementsMessage
                ? "HIDE ACHIEVEMENT MSG".InRed()
                : "SHOW ACHIEVEMENT MSG".InBlue();
        }

        public static void Log(string message)
        {
            if (displayAchievementsMessage)
            {
                CheatMessages.Display(message, 10);
            }
        }

        /// <summary>
        /// Creates the platform list on first use. The dictionary holds one entry per concrete
        /// type, so adding a second platform of the same type makes Dictionary.Add throw.
        /// </summary>
        void AddPlatform(ISocialPlatform platform, Func<AchievementDefinition, string> GetIdForPlatform, Color debugColor)
        {
            if (socialPlatforms == null) { socialPlatforms = new List<ISocialPlatform>(); }
            socialPlatforms.Add(platform);

            platformsData.Add(platform.GetType(), new PlatformData(GetIdForPlatform, debugColor));
        }

        /// <summary>
        /// On a profile switch only the local platform reloads, which reruns descriptions,
        /// achievements and StartTracking from the values PlayerData now returns.
        /// </summary>
        void OnProfileChanged(int selectedProfile)
        {
            foreach (var platform in socialPlatforms)
            {
                if (platform is PersistentLocalSocial)
                {
                    platform.LoadAchievementDescriptions((descriptions) =>
                    {
                        ProcessDescriptions(platform, descriptions);
                    });
                }
            }
        }

        /// <summary>
        /// Called at game launch for each social platform once authentication has completed
        /// </summary>
        /// <param name="platform">The corresponding platform of the tracked achievement</param>
        /// <param name="result">True if the player was authenticated on this platform</param>
        void ProcessAuthentication(ISocialPlatform platform, bool result, string error)
        {
            // A failed authentication is logged and ends that platform's chain, so it gets no
            // descriptions or achievements.
            if (!result)
            {
                string message = "Process authentication failed on platform " + platform.GetType() + error;
                Log(message);
                return;
            }

            // The result is discarded; this lookup only sets logColor and throws if the platform
            // type was never registered.
            GetPlatformData(platform);


            Log("Authenticated as " + platform.localUser.userName + " successfully on platform " + platform.GetType());

            platform.LoadAchievementDescriptions(descriptions =>
            {
                ProcessDescriptions(platform, descriptions);
            });


        }

        /// <summary>
        /// Stores the loaded achievements for the platform. Only for the local platform, each
        /// directory definition is matched to the achievement whose ID equals that platform's ID
        /// for it, and is told to track it. A definition with no match is logged as an error and
        /// stays untracked. Achievements from other platforms are kept only for display.
        /// </summary>
        void ProcessAchievements(ISocialPlatform platform, IAchievement[] achievements)
        {
            Type t = platform.GetType();
            var data = GetPlatformData(platform);
            Log("Got achievements for platform " + t);

            data.achievements = achievements;

            LogAchievements(data.achievements);

            if (platform is PersistentLocalSocial)
            {
                foreach (AchievementDefinition def in directory.achievementsDefinitions)
                {
                    idToUse = data.GetIDForPlatform(def);
                    IAchievement achievement = Array.Find(achievements, a => idToUse == a.id);

                    if (achievement != null)
                    {
                        Log("Definition " + def.name + " starts tracking of achievement " + achievement.id);
                        def.StartTracking(achievement);
                    }
                    else
                    {
                        Debug.LogError("Could not find achievement " + idToUse + " for definition " + def.name +
                                       " in platform" + t);
                    }
                }
            }


        }

        /// <summary>
        /// Prints the ID, the local platform's achieved description, the completion flag and the
        /// percent truncated to an int, so 66.7 shows as 66%.
        /// </summary>
        void LogAchievements(params IAchievement[] achievements)
        {
            foreach (var a in achievements)
            {
                Log(a.id + " " + GetDescription(a.id) + " " + a.completed + " " +
                    ((int)a.percentCompleted) + "%");
            }
        }

        /// <summary>
        /// Descriptions are stored before LoadAchievements is requested, because LogAchievements
        /// looks descriptions up while printing the achievements that arrive next.
        /// </summary>
        void ProcessDescriptions(ISocialPlatform platform, IAchievementDescription[] descriptions)
        {
            var data = GetPlatformData(platform);
            Log("Got achievement descriptions on platform " + platform.GetType());
            data.achievementDescriptions = descriptions;
            Log("ACHIEVEMENT DESCRIPTIONS : ");
            LogDescriptions(data.achievementDescriptions);

            //only after we got the descriptions can we receive the achievement progress

            platform.LoadAchievements((achievements) => { ProcessAchievements(platform, achievements); });

        }

        /// <summary>
        /// Uses the dictionary indexer, so an unregistered platform type throws; it also records
        /// that platform's debug color in logColor.
        /// </summary>
        PlatformData GetPlatformData(ISocialPlatform platform)
        {
            var data = platformsData[platform.GetType()];
            logColor = data.debugColor;
            return data;
        }

        void LogDescriptions(IAchievementDescription[] desc)
        {
            foreach (var d in desc)
            {
                Log(d.id + " " + d.unachievedDescription + " " + d.achievedDescription);
            }
        }

        /// <summary>
        /// Always searches the local platform's descriptions, whichever platform the ID came from,
        /// and returns the achieved text of the first match or "Unknown".
        /// </summary>
        public string GetDescription(string id)
        {
            foreach (var d in platformsData[typeof(PersistentLocalSocial)].achievementDescriptions)
            {
                if (d.id == id)
                { return d.achievedDescription; }
            }

            return "Unknown";
        }

        [CheatFunction(CheatCategory.Data, true)]
        static void ClearAllAchievements()
        {
            var tracker = GetInstance();
            tracker.ClearAchievements();
        }

        /// <summary>
        /// Platforms that do not implement IResetable are skipped.
        /// </summary>
        void ClearAchievements()
        {
            foreach (var platform in socialPlatforms)
            {
                var resetable = platform as IResetable;
                if (resetable != null) { resetable.Reset(); }
            }
        }

        [CheatFunction(CheatCategory.Data, true)]
        static void UnlockAllAchievements()
        {
            GetInstance().UnlockAllAchievementsInternal();
        }

        [CheatFunction(CheatCategory.Data, true)]
        static void AlmostUnlockAchievement(int i)
        {
            GetInstance().AlmostUnlock(i);
        }

        [CheatFunction(CheatCategory.Data, true)]
        static void ProgressAchievement(int i)
        {
            GetInstance().Progress(i);
        }

        /// <summary>
        /// Out-of-range indexes are ignored; otherwise the definition at that zero-based index
        /// advances by one.
        /// </summary>
        void Progress(int i)
        {
            if (!directory.achievementsDefinitions.InRange(i)) { return; }
            var def = directory.achievementsDefinitions[i];
            def.Progress(1);

        }

        void AlmostUnlock(int i)
        {
            if (!directory.achievementsDefinitions.InRange(i)) { return; }
            var def = directory.achievementsDefinitions[i];
            def.AlmostUnlock();
        }

        void UnlockAllAchievementsInternal()
        {
            foreach (var d in directory.achievementsDefinitions)
            {
                d.CheatUnlock();
            }
        }




        /// <summary>
        /// Prints each definition's own summary for the current profile, then each platform's
        /// stored achievements.
        /// </summary>
        [CheatFunction(CheatCategory.Data, true)]
        static void ShowAchievementProgress()
        {
            var tracker = GetInstance();

            if (tracker == null)
            {
                CheatLog("No AchievementTracker instance");
                return;
            }

            CheatLog("------ in game profile's achievements for " + PlayerData.CurrentProfileName);

            var d = tracker.directory;
            foreach (var def in d.achievementsDefinitions)
            {
                var info = def.ToString();
                CheatLog(info);
            }

            foreach (var social in tracker.socialPlatforms)
            {
                tracker.ShowAchievementProgress(social);
            }
        }

        /// <summary>
        /// Makes cheat output visible either way: through Log when messages are enabled, otherwise
        /// directly with 20 instead of Log's 10.
        /// </summary>
        static void CheatLog(string message)
        {
            Log(message);
            if (!displayAchievementsMessage)
            {
                CheatMessages.Display(message, 20);
            }
        }

        /// <summary>
        /// Reports no progress when the platform's achievements have not been loaded, for example
        /// after a failed authentication.
        /// </summary>
        void ShowAchievementProgress(ISocialPlatform platform)
        {
            var data = GetPlatformData(platform);
            Type t = platform.GetType();
            if (data != null && data.achievements != null)
            {
                Log("Achievements for " + t);
                LogAchievements(data.achievements);
            }
            else
            {
                Log("No achievement progress for " + t);
            }
        }


        /// <summary>
        /// Sends the same completion to every registered platform, using that platform's ID for the
        /// definition. An exception on one platform is logged and the loop continues with the rest.
        /// The callback receives each platform's success flag together with the platform that
        /// answered, so it can run once per platform.
        /// </summary>
        public static void ReportProgress(AchievementDefinition def, double completion,
            Action<bool, ISocialPlatform> action)
        {
            var tracker = GetInstance();

            foreach (var social in tracker.socialPlatforms)
            {
                var platf1 = social;
                var t = social.GetType();
                try
                {
                    var platformData = tracker.GetPlatformData(social);

                    string id = platformData.GetIDForPlatform(def);
                    Log("Reporting progress (" + completion + ") for \"" + id +
                        "\" on " + t);
                    social.ReportProgress(id, completion, success => action(success, platf1));


                }
                catch (Exception e)
                {
                    Log("Exception while reporting achievement on " + t + "\n" + e);

                }
            }


        }




        /// <summary>
        /// True only for a completed definition whose page is not marked seen; indexes past the end
        /// give false.
        /// </summary>
        public bool IsAchievementPageUnseen(int pageIndex)
        {
            if (pageIndex >= directory.achievementsDefinitions.Length)
            {
                Debug.Log("page index too big : " + pageIndex);
                return false;
            }

            return directory.achievementsDefinitions[pageIndex].Completed && (!HasSeenPage(pageIndex));
        }

        /// <summary>
        /// Returns the first completed but unseen index. When none qualifies it returns 0, the same
        /// value as when page 0 itself qualifies.
        /// </summary>
        public int GetFirstUnseenAchievement()
        {
            for (int i = 0; i < directory.achievementsDefinitions.Length; i++)
            {
                if ((!HasSeenPage(i)) && directory.achievementsDefinitions[i].Completed)
                {
                    return i;
                }
            }
            return 0;
        }

        public bool IsThereAnyAchievementNotSeen()
        {

            for (int i = 0; i < directory.achievementsDefinitions.Length; i++)
            {
                if ((!HasSeenPage(i)) && directory.achievementsDefinitions[i].Completed)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Position is one-based: 1 returns the first definition, while 0 or anything past the
        /// count returns null.
        /// </summary>
        public AchievementDefinition GetAchievementByPosition(int position)
        {
            position -= 1;

            return directory.achievementsDefinitions.InRange(position) ? directory.achievementsDefinitions[position] : null;
        }

        /// <summary>
        /// achievement tracker cannot be created in monobehaviours
        /// </summary>
        public static AchievementsTracker GetInstance()
        {
            // Created on the first call; every later call returns the same tracker.
            _instance = _instance ?? new AchievementsTracker();

            return _instance;
        }

        /// <summary>
        /// A page counts as seen only when PlayerData holds exactly 1 under HasSeenAchievementPage_
        /// plus the index; the default 0 means unseen.
        /// </summary>
        bool HasSeenPage(int pageIndex)
        {
            return PlayerData.LoadInt("HasSeenAchievementPage_" + pageIndex, 0) == 1;
        }

        public static void ShowAchievementsUI()
        {

        }
    }

    /// <summary>
    /// Local ISocialPlatform that keeps achievements in memory and saves each one's percent as a
    /// float in PlayerData under an underscore-prefixed key. Authentication always succeeds and
    /// every callback is invoked synchronously. Leaderboard, score, user-loading and UI calls throw
    /// NotSupportedException.
    /// </summary>
    internal class PersistentLocalSocial : ISocialPlatform, IResetable
    {
        private readonly AchievementsDirectory directory;

        private List<UnityEngine.SocialPlatforms.Impl.Achievement> achievements;
        private List<UnityEngine.SocialPlatforms.Impl.AchievementDescription> descriptions;
        ILocalUser _localUser;

        public PersistentLocalSocial(AchievementsDirectory directory)
        {
            this.directory = directory;
            achievements = new List<UnityEngine.SocialPlatforms.Impl.Achievement>(directory.achievementsDefinitions.Length);
            descriptions =
                new List<UnityEngine.SocialPlatforms.Impl.AchievementDescription>(directory.achievementsDefinitions.Length);
        }

        /// <summary>
        /// Local user whose properties are never assigned here; authentication and friend loading
        /// are forwarded to the owning platform.
        /// </summary>
        class PersistentLocalUser : ILocalUser
        {
            private readonly ISocialPlatform myPlatform;

            internal PersistentLocalUser(ISocialPlatform myPlatform)
            {
                this.myPlatform = myPlatform;
            }

            public string userName { get; private set; }
            public string id { get; private set; }
            public bool isFriend { get; private set; }
            public UserState state { get; private set; }
            public Texture2D image { get; private set; }
            public void Authenticate(Action<bool> callback) { myPlatform.Authenticate(this, callback); }

            public void Authenticate(Action<bool, string> callback) { myPlatform.Authenticate(this, callback); }

            public void LoadFriends(Action<bool> callback) { myPlatform.LoadFriends(this, callback); }

            public IUserProfile[] friends { get; private set; }
            public bool authenticated { get; private set; }
            public bool underage { get; private set; }
        }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Finds the achievement or creates it at 0 percent, marks it completed once progress
        /// reaches 100, and unhides it. Progress is a percentage: 100 completes it, while 99.5 is
        /// saved as 99.5 and stays incomplete. A later lower value overwrites the saved percent but
        /// does not clear completion. The callback, if given, always receives true.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            var a = achievements.Find(achievement1 => achievement1.id == achievementID);

            if (a == null)
            {
                a = new UnityEngine.SocialPlatforms.Impl.Achievement(achievementID, 0);
                achievements.Add(a);
            }
            if (progress >= 100)
            {
                a.SetCompleted(true);
            }

            a.SetHidden(false);

            a.SetLastReportedDate(DateTime.Now);
            a.percentCompleted = progress;

            PlayerData.SaveFloat(GetKeyFor(achievementID), (float)progress);

            callback?.Invoke(true);
        }

        /// <summary>
        /// Rebuilds descriptions from the directory. Any definition without an image is logged and
        /// skipped, so fewer descriptions than definitions can come back. Each description's ID is
        /// the definition's name, which matches the ID both platforms are given.
        /// </summary>
        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            descriptions.Clear();
            foreach (var aDef in directory.achievementsDefinitions)
            {
                if (aDef.image == null)
                {
                    Debug.LogErrorFormat("Image is null. {0}", aDef.name);
                    continue;
                }

                var iad =
                    new UnityEngine.SocialPlatforms.Impl.AchievementDescription(aDef.name, aDef.titleLocaId, aDef.image.texture,
                        aDef.achievedDescription,
                        aDef.unachievedDescription, false, 0);

                descriptions.Add(iad);
            }

            callback(descriptions.ToArray());
        }

        /// <summary>
        /// The saved key is an underscore followed by the ID, so the ID abc is stored under _abc.
        /// </summary>
        string GetKeyFor(string id)
        {
            return "_" + id;
        }

        /// <summary>
        /// Rebuilds the list from saved percents, one entry per definition, with 0 when nothing was
        /// saved; 100 or more loads as completed. The returned array is a new array, but its
        /// achievement objects are the same ones the list holds.
        /// </summary>
        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            achievements.Clear();
            foreach (var aDef in directory.achievementsDefinitions)
            {
                string key = GetKeyFor(aDef.name);
                float completion = PlayerData.LoadFloat(key, 0);

                achievements.Add(new UnityEngine.SocialPlatforms.Impl.Achievement(aDef.name, completion,
                    completion >= 100, false, DateTime.Now));
            }
            callback(achievements.ToArray());
        }

        public IAchievement CreateAchievement()
        {
            return new UnityEngine.SocialPlatforms.Impl.Achievement();
        }

        public void ReportScore(long score, string board, Action<bool> callback) { throw new NotSupportedException(); }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback) { throw new NotSupportedException(); }

        public ILeaderboard CreateLeaderboard() { throw new NotSupportedException(); }

        public void ShowAchievementsUI()
        {
            throw new NotSupportedException();
        }

        public void ShowLeaderboardUI() { throw new NotSupportedException(); }

        /// <summary>
        /// With a null callback nothing happens; otherwise authentication always succeeds.
        /// </summary>
        public void Authenticate(ILocalUser localUser, Action<bool> callback)
        {
            if (callback == null) { return; }

            callback(true);
        }

        /// <summary>
        /// Passes the user's name as the string argument; ProcessAuthentication reads it only on
        /// failure, which this platform never reports.
        /// </summary>
        public void Authenticate(ILocalUser user, Action<bool, string> callback)
        {
            Authenticate(user, success => callback(success, user.userName));
        }

        public void LoadFriends(ILocalUser user, Action<bool> callback)
        {
            callback(true);
        }

        public void LoadScores(ILeaderboard board, Action<bool> callback) { callback(true); }

        public bool GetLoading(ILeaderboard board) { return false; }

        /// <summary>
        /// Created once on first access and reused after that.
        /// </summary>
        public ILocalUser localUser => _localUser ?? (_localUser = GetLocaUser());

        private ILocalUser GetLocaUser()
        {
            return new PersistentLocalUser(this);
        }

        /// <summary>
        /// Only achievements already in the list are zeroed, both in memory and in PlayerData;
        /// after LoadAchievements the list holds one per definition.
        /// </summary>
        public void Reset()
        {
            foreach (var a in achievements)
            {
                a.percentCompleted = 0;
                a.SetCompleted(false);
                PlayerData.SaveFloat(GetKeyFor(a.id), 0);
            }
        }
    }
}
