using System;
using System.Linq;
using System.Runtime.InteropServices;
using ELRENOR;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Levels played from the world map, and the paywall before those past the free ones (the scenes of example/).</summary>
    public class WorldMapTests : GameTest
    {
        [DllImport("__Internal")]
        static extern void PellaNoTest_setFullGameUnlocked(bool unlocked);

        public override void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            LevelScheduler.StopCurrentLevel();
            base.Dispose();
        }

        static string[] Map()
        {
            return Array.ConvertAll(UnityEngine.Object.FindObjectsOfType<WorldMapDayButton_UI>(), Program.Describe);
        }

        static LevelBalancing Day(int i)
        {
            return LevelsManifest.Instance.GetLocations()[1].levels[i].balancing;
        }

        [Fact]
        public void AReturningPlayerPlaysTheNextOpenDayFromTheMapToItsResultThenTheDayItsWinOpened()
        {
            PlayerData.SaveInt(GameStart.PLAYED_INTRO_KEY, 1);
            GameScenes.Register();
            SceneManager.LoadScene(0);
            Assert.True(Host.RunUntil(() => MainScreenController.Instance, 600));

            // the day's node, its popup's Play, the shop's Play, the ads manager's answer, the level, its result, the map
            Assert.True(Program.PlayFromMap());
            Assert.Equal(3, ScoreSystem.GetLevelResult(Day(1)).starsReached);
            Assert.Same(LevelsManifest.Instance.GetLocations()[0], Location.GetCurrentLocation());
            Host.RunSeconds(4);
            Assert.Equal(new[] { "world map: day 1 open, 3 star(s)", "world map: day 2 open, 0 star(s)" }, Map());
            // day 2, unlocked on the map as day 1 was won, is clicked and played in the same run
            Assert.True(Program.PlayFromMap());
            Assert.Equal(3, ScoreSystem.GetLevelResult(Day(2)).starsReached);
            // the ads manager's Awake threw, for AdMobData holds no ad ids; the level was started all the same
            Assert.Equal(new[] { "Unexpected platform!" }, Host.Exceptions.Select(e => e.Message));
        }

        [Fact]
        public void TheLastFreeDayEndsOnThePaywallAndTheNextDayStaysBehindItUntilTheGameIsBought()
        {
            int paywalls = 0;
            GameEventSystem.Events.OnPaywallShowed.AddListener(() => paywalls++, this);
            GameScenes.Register();
            int free = obrario.Vending.getNumberOfFreeLevels();
            Day(1).levelNumber = free;
            Day(2).levelNumber = free + 1;
            SceneManager.LoadScene(0);
            // the purchase SDK is made once a process: this test's engine gets its own
            Host.Step();
            PellaNo.IAPManager.Init();

            // a first launch plays the first day, here the last free one: leaving its result shows the paywall
            Assert.True(Host.RunUntil(() => { Program.Play(); return LevelScheduler.Instance && LevelScheduler.Instance.GetResultPopup(); }, 3000));
            Host.RunSeconds(2);
            Host.Click(LevelScheduler.Instance.GetResultPopup().transform.Find("Continue").gameObject);
            Assert.True(Host.RunUntil(() => MainScreenController.Instance, 600));
            Host.RunSeconds(4);
            Assert.Equal(1, paywalls);
            Assert.Equal(new[] { "world map: day " + free + " open, 3 star(s)", "world map: day " + (free + 1) + " behind the paywall, 0 star(s)" }, Map());

            // its node shows the paywall again, which the player leaves unpaid: the map reloads, the day still behind it
            var paid = UnityEngine.Object.FindObjectsOfType<WorldMapDayButton_UI>()[1];
            Assert.False(paid.transform.Find("unlockedButton").gameObject.activeSelf);
            Assert.True(Host.RunUntil(() => Array.TrueForAll(paid.GetComponentsInParent<CanvasGroup>(), g => g.interactable), 1200));
            Host.Click(paid.transform.Find("paywallButton").gameObject);
            Assert.True(Host.RunUntil(() => !paid, 600));
            // shown by the purchase SDK, then told again by the node as the paywall closes
            Assert.Equal(3, paywalls);
            Assert.True(Host.RunUntil(() => MainScreenController.Instance, 600));
            Host.RunSeconds(4);
            Assert.False(LevelScheduler.Instance);
            Assert.EndsWith("behind the paywall, 0 star(s)", Map()[1]);
            AssertNoExceptionButTheAdEngines();

            // bought, it opens
            PellaNoTest_setFullGameUnlocked(true);
            try
            {
                LevelsManifest.LoadWorldMap();
                Assert.True(Host.RunUntil(() => MainScreenController.Instance && Map().Length == 2 && Map()[1].Contains(" open"), 600));
            }
            finally { PellaNoTest_setFullGameUnlocked(false); }
        }
    }
}
