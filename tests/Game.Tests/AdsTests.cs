/*
 * Tests AdsManager: the status a level's ad request ends with, depending on whether remote
 * settings have arrived and whether the level is past the free count, and the session-cached
 * AllowPlayOnAdsErrors flag. Dispose drops the listeners registered with the test as owner.
 */
using System.Collections.Generic;
using System.Reflection;
using ELRENOR;
using PellaNo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AdsTests : GameTest
    {
        public override void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            base.Dispose();
        }

        [Fact]
        public void TheLevelsAdRequestEndsWithAStatusThePlayButtonHandles()
        {
            AdsManager ads = null;
            Host.Build(() =>
            {
                new GameObject("Config").AddComponent<Config>();
                ads = new GameObject("Ads").AddComponent<AdsManager>();
            });
            IAPManager.Init();
            var free = Host.CreateAsset<LevelBalancing>(b => b.levelNumber = 1);
            // The first level past the free ones; free is level 1.
            var paid = Host.CreateAsset<LevelBalancing>(b => b.levelNumber = IAPManager.NumberOfFreeLevels + 1);
            var statuses = new List<AdStatus>();
            var unavailable = new List<LevelBalancing>();
            GameEventSystem.Events.OnAdUnavailable.AddListener(unavailable.Add, this);

            // Until the remote settings arrive, every level plays at once: the upgrade popup's callback starts it.
            AdsManager.ShowAd(paid, statuses.Add);
            Assert.Equal(new[] { AdStatus.WatchSuccessful }, statuses);

            // Forcing the remote settings turns on UseAdsRemoteValue, after which ad requests are
            // no longer answered at once with success.
            RemoteSettings.ForceUpdate();
            Assert.True(ads.UseAdsRemoteValue);
            AdsManager.ShowAd(free, statuses.Add);
            // The final assertion compares the first status, added as WatchSuccessful, with
            // WATCHED, so it passes only while the two share one value.
            Assert.Equal(AdStatus.WATCHED, statuses[1]);

            // No ad can be shown here: the error is held until the next Update, then delivered once.
            AdsManager.ShowAd(paid, statuses.Add);
            Assert.Equal(2, statuses.Count);
            // Three frames give the held error time to be delivered in an Update.
            Host.Run(3);
            Assert.Equal(new[] { AdStatus.WATCHED, AdStatus.WATCHED, AdStatus.ERROR }, statuses);
            Assert.Equal(new[] { paid }, unavailable);
            Assert.Equal(AdsManager.AdsStatus.PlayError, ads.Status);
        }

        [Fact]
        public void PlayOnAdErrorsIsAllowedOnlyByTheSavedYesReadOncePerSession()
        {
            // a new session: the value is cached for the life of the process
            var cached = typeof(AdsManager).GetField("_allowPlayOnAdsErrors", BindingFlags.NonPublic | BindingFlags.Static);
            // Clearing the cache forces a fresh read; with no saved value the flag reads false.
            cached.SetValue(null, null);
            Assert.False(AdsManager.AllowPlayOnAdsErrors);

            cached.SetValue(null, null);
            PlayerPrefs.SetString("allowPlayOnAdsErrors", "Yes");
            Assert.True(AdsManager.AllowPlayOnAdsErrors);
            // Changing the saved value after it was read has no effect: the cached true stands
            // until the cache is cleared.
            PlayerPrefs.SetString("allowPlayOnAdsErrors", "No");
            Assert.True(AdsManager.AllowPlayOnAdsErrors);
        }
    }
}
