/*
 * Tests how AppsflyerManager turns game events into AppsFlyer events, read back from
 * AppsFlyer.trackedEvents. Each test notes the list's length first and inspects only later
 * entries, since the list may already hold events from other tests. SentSince gives the names sent
 * since that point and AdLevel flattens an ad event's level values into one string for comparison.
 */
using System.Linq;
using Achievements;
using ELRENOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AnalyticsTests : GameTest
    {
        static string[] SentSince(int first)
        {
            // Each tracked entry is a pair whose Key is the event name and whose Value holds the
            // event's parameters.
            return AppsFlyer.trackedEvents.Skip(first).Select(e => e.Key).ToArray();
        }

        static string AdLevel(int index)
        {
            var values = AppsFlyer.trackedEvents[index].Value;
            // For example episode 3, level 21, level_type regular and position intro give
            // "3/21/regular/intro".
            return values["episode"] + "/" + values["level"] + "/" + values["level_type"] + "/" + values["position"];
        }

        [Fact]
        public void TheGamesEventsReachAppsFlyerWithTheirValues()
        {
            Host.Build(() =>
            {
                new GameObject("Config").AddComponent<Config>();
                new GameObject("Analytics").AddComponent<AppsflyerManager>();
            });
            var events = GameEventSystem.Events;
            // Per the assertions below, level 21 is reported as episode 3, regular, and challenge
            // 6 as episode 2, challenge.
            var level = Host.CreateAsset<LevelBalancing>(b => b.levelNumber = 21);
            var challenge = Host.CreateAsset<LevelBalancing>(b => { b.levelNumber = 6; b.isChallenge = true; });
            var achievement = Host.CreateAsset<AchievementDefinition>(a => a.trackingId = "first_steps");
            int first = AppsFlyer.trackedEvents.Count;

            events.upgradeBought.Invoke("juicer_2");
            events.onAchievement.Invoke(achievement);
            // An ad event reports the level of the last ad started until it is watched or closed;
            // an unavailable ad's level is forgotten at once.
            events.OnAdStarted.Invoke(level);
            events.OnAdWatched.Invoke();
            // The watched event still carries level 21, but the closed event already reports
            // -1/-1/unknown, the values sent when no level is held.
            events.OnAdSkipped.Invoke();
            events.OnAdUnavailable.Invoke(challenge);
            // The unavailable ad's level was dropped at once, so this watched event also has no
            // level.
            events.OnAdWatched.Invoke();

            Assert.Equal(new[] { "shop_item_bought", "achievement_unlocked", "video_ad_started", "video_ad_watched",
                "video_ad_closed", "video_ad_unavailable", "video_ad_watched" }, SentSince(first));
            Assert.Equal("juicer_2", AppsFlyer.trackedEvents[first].Value["item_id"]);
            Assert.Equal("first_steps", AppsFlyer.trackedEvents[first + 1].Value["achievement_name"]);
            Assert.Equal("3/21/regular/intro", AdLevel(first + 2));
            Assert.Equal("3/21/regular/intro", AdLevel(first + 3));
            Assert.Equal("-1/-1/unknown/intro", AdLevel(first + 4));
            Assert.Equal("2/6/challenge/intro", AdLevel(first + 5));
            Assert.Equal("-1/-1/unknown/intro", AdLevel(first + 6));
        }

        [Fact]
        public void AppsFlyerHearsNothingWhileSdksAreDisabledOrTheManagerIsDisabled()
        {
            Config config = null;
            AppsflyerManager manager = null;
            Host.Build(() =>
            {
                config = new GameObject("Config").AddComponent<Config>();
                // The flag is set before the manager is added, so the manager starts with SDKs
                // disabled and the first how_to_play is not sent.
                config.isDisableSDKs = true;
                manager = new GameObject("Analytics").AddComponent<AppsflyerManager>();
            });
            int first = AppsFlyer.trackedEvents.Count;
            GameEventSystem.Events.howToPlayPressed.Invoke();

            config.isDisableSDKs = false;
            // Disabling and re-enabling the object makes the manager react to the cleared flag;
            // only the event raised before it is disabled again reaches AppsFlyer.
            manager.gameObject.SetActive(false);
            manager.gameObject.SetActive(true);
            GameEventSystem.Events.howToPlayPressed.Invoke();
            manager.gameObject.SetActive(false);
            GameEventSystem.Events.howToPlayPressed.Invoke();

            Assert.Equal(new[] { "how_to_play" }, SentSince(first));
        }
    }
}
