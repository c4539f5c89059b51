/*
 * Checks the in-app purchase manager's free-level limit and its paywall with SDKs enabled in the
 * Config, switching the full-game unlock through a native test function.
 */
using System.Runtime.InteropServices;
using PellaNo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PurchaseTests : GameTest
    {
        [DllImport("__Internal")]
        static extern void PellaNoTest_setFullGameUnlocked(bool unlocked);

        [Fact]
        public void LevelsPastTheFreeOnesStayBehindThePaywallWhichAnswersUnpaid()
        {
            // Leaving SDKs enabled sends the manager through its SDK path rather than any disabled
            // path.
            Host.Build(() => new GameObject("Config").AddComponent<Config>().isDisableSDKs = false);
            IAPManager.Init();
            int free = IAPManager.NumberOfFreeLevels;
            // With free levels N, the level numbered N is the last free one and N + 1 the first
            // paid one.
            var lastFree = Host.CreateAsset<LevelBalancing>(b => b.levelNumber = free);
            var firstPaid = Host.CreateAsset<LevelBalancing>(b => b.levelNumber = free + 1);

            Assert.True(free > 0);
            Assert.False(IAPManager.IsGameUnlocked);
            Assert.True(IAPManager.IsLevelFree(lastFree));
            Assert.False(IAPManager.IsLevelFree(firstPaid));

            bool? canceled = null;
            // With nothing bought, the paywall answers canceled as true, and the paid level stays
            // locked.
            IAPManager.PostLevelPaywall(lastFree, c => canceled = c);
            Assert.True(Host.RunUntil(() => canceled != null, 30));
            Assert.True(canceled);
            Assert.False(IAPManager.IsLevelFree(firstPaid));

            PellaNoTest_setFullGameUnlocked(true);
            // The unlock is reset in finally, so a failed assertion cannot leave the native state
            // unlocked for later tests.
            try { Assert.True(IAPManager.IsLevelFree(firstPaid)); }
            finally { PellaNoTest_setFullGameUnlocked(false); }
        }
    }
}
