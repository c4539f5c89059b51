/*
 * Tests achievement tracking driven by the shared game events. Start builds definitions that each
 * count howToPlayPressed, registers them as the "AchievementsDirectory" resource and fetches the
 * tracker singleton. NewProcess imitates a fresh process by removing the listeners of every
 * definition and of the current tracker, then clearing the tracker's static _instance by
 * reflection, so the next GetInstance builds a new tracker. The constructor and Dispose both call
 * NewProcess so no test inherits another's tracker. One test follows saved progress across a
 * restart; the other follows the unseen-page bookkeeping up to an AchievementPage showing the
 * page.
 */
using System.Collections.Generic;
using System.Reflection;
using Achievements;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AchievementTests : GameTest
    {
        /// <summary>
        /// Collects the definitions of every Start call, across simulated runs, so NewProcess can
        /// unregister all of them; a second run's definitions follow the first run's, which is why
        /// the first test reads definitions[1] after a restart.
        /// </summary>
        readonly List<AchievementDefinition> definitions = new List<AchievementDefinition>();

        public AchievementTests()
        {
            NewProcess();
        }

        public override void Dispose()
        {
            // The test's own listeners were registered with the test as owner; removing them here
            // keeps them from hearing events raised by later tests.
            GameEventSystem.UnregisterFromAllEvents(this);
            NewProcess();
            base.Dispose();
        }

        /// <summary>The tracker and the definitions' listeners live as long as the process: a new run starts without them.</summary>
        void NewProcess()
        {
            foreach (var definition in definitions)
            {
                GameEventSystem.UnregisterFromAllEvents(definition);
            }
            var field = typeof(AchievementsTracker).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
            // A static field is read with a null instance; when no tracker was built in this run
            // there are no tracker listeners to remove.
            if (field.GetValue(null) != null)
            {
                GameEventSystem.UnregisterFromAllEvents(field.GetValue(null));
            }
            field.SetValue(null, null);
        }

        /// <summary>Starts the game's achievements as GameStart does, with a directory in Resources counting howToPlayPressed.</summary>
        AchievementsTracker Start(params int[] counts)
        {
            var list = new List<AchievementDefinition>();
            foreach (int count in counts)
            {
                list.Add(Host.CreateAsset<AchievementDefinition>(a =>
                {
                    // Names restart at Achievement0 on each Start call, so the first definition of
                    // each run shares the tracking id whose progress is read below as
                    // "_Achievement0".
                    a.name = "Achievement" + list.Count;
                    a.trackingId = a.name;
                    a.eventName = nameof(EventHolder.howToPlayPressed);
                    a.occurenceCount = count;
                }));
            }
            definitions.AddRange(list);
            Host.RegisterResource("AchievementsDirectory", Host.CreateAsset<AchievementsDirectory>(d => d.achievementsDefinitions = list.ToArray()));
            return AchievementsTracker.GetInstance();
        }

        [Fact]
        public void AnEventCountedToCompletionRaisesTheAchievementAndProgressLastsAcrossRuns()
        {
            var reached = new List<AchievementDefinition>();
            GameEventSystem.Events.onAchievement.AddListener(reached.Add, this);
            Start(3);
            GameEventSystem.Events.howToPlayPressed.Invoke();
            GameEventSystem.Events.howToPlayPressed.Invoke();
            Assert.False(definitions[0].Completed);
            // Two of three occurrences are saved as a percentage, 2 / 3 × 100 ≈ 66.667, compared
            // to three decimal places.
            Assert.Equal(200f / 3, PlayerData.LoadFloat("_Achievement0"), 3);

            // Quit, Host.Reset and NewProcess imitate closing and reopening the game; the saved 2
            // of 3 lets two more occurrences complete the count, and the surplus one still leaves
            // 100.
            Application.Quit();
            Host.Reset();
            NewProcess();
            Start(3);
            GameEventSystem.Events.howToPlayPressed.Invoke();
            GameEventSystem.Events.howToPlayPressed.Invoke();

            Assert.True(definitions[1].Completed);
            // onAchievement is raised once, for the new run's definition, even though the count
            // went past 3.
            Assert.Equal(new[] { definitions[1] }, reached);
            Assert.Equal(100f, PlayerData.LoadFloat("_Achievement0"));

            // Steam is not running here: the progress goes to the local store alone
            var platforms = new List<string>();
            // The callback gets a success flag and the platform object; only the platform's type
            // name is compared.
            AchievementsTracker.ReportProgress(definitions[1], 100, (ok, platform) => platforms.Add(ok + " " + platform.GetType().Name));
            Assert.Equal(new[] { "True PersistentLocalSocial" }, platforms);
        }

        [Fact]
        public void ACompletedAchievementsPageIsUnseenUntilThePageShowsIt()
        {
            // Two definitions needing 2 and 5 occurrences; only the second is unlocked, by the
            // cheat.
            var tracker = Start(2, 5);
            var read = new List<AchievementDefinition>();
            GameEventSystem.Events.achievementPageUnlocked.AddListener(read.Add, this);
            definitions[1].CheatUnlock();

            // Pages count from 0 and GetAchievementByPosition from 1 in these assertions: page 1
            // and position 2 both stand for definitions[1].
            Assert.False(tracker.IsAchievementPageUnseen(0));
            Assert.True(tracker.IsAchievementPageUnseen(1));
            Assert.False(tracker.IsAchievementPageUnseen(2));
            Assert.Equal(1, tracker.GetFirstUnseenAchievement());
            Assert.Same(definitions[1], tracker.GetAchievementByPosition(2));

            AchievementPage page = null;
            Host.Build(() =>
            {
                page = new GameObject("Page").AddComponent<AchievementPage>();
                page.pageIndex = 1;
                page.pageLockImage = new GameObject("Lock", typeof(RectTransform)).AddComponent<Image>();
            });
            // The second Animate raises nothing more, since the first showed the page and left no
            // page unseen.
            page.Animate();
            page.Animate();

            Assert.Equal(new[] { definitions[1] }, read);
            Assert.False(tracker.IsThereAnyAchievementNotSeen());
        }
    }
}
