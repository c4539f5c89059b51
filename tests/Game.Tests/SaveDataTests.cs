/*
 * Tests that level results, diamond totals and settings saved through PlayerPrefs last across a
 * simulated restart. Manifest registers a one-location manifest built from new assets and returns
 * its two levels. NextRun saves the prefs and resets the host, so Manifest has to be called again
 * afterwards to give the new run its assets.
 */
using System.Reflection;
using ELRENOR;
using UnityEngine;
using Xunit;
using Quality = PerformanceManager.Quality;

namespace Game.Tests
{
    public class SaveDataTests : GameTest
    {
        // a location with a normal level and a challenge level, as the game's manifest holds them
        static LevelBalancing[] Manifest()
        {
            var day = Host.CreateAsset<LevelBalancing>(b => b.name = "Day1");
            var rush = Host.CreateAsset<LevelBalancing>(b => { b.name = "Rush"; b.isChallenge = true; });
            var hotel = Host.CreateAsset<Location>(l =>
            {
                l.name = "Hotel";
                l.levels.Add(new LevelComposition { balancing = day });
                l.levels.Add(new LevelComposition { balancing = rush });
            });
            Host.RegisterResource("LevelsManifest", Host.CreateAsset<LevelsManifest>(m =>
                typeof(LevelsManifest).GetField("locations", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m, new[] { hotel })));
            return new[] { day, rush };
        }

        static void NextRun()
        {
            PlayerPrefs.Save();
            // PlayerPrefs.Save comes before the reset so the written values are there for the next
            // run.
            Host.Reset();
        }

        [Fact]
        public void LevelResultsAndTotalsLastToTheNextRunInTheirProfile()
        {
            var levels = Manifest();
            int diamondEvents = 0;
            GameEventSystem.Events.diamondsCountChanged.AddListener(() => diamondEvents++);
            Assert.False(ScoreSystem.HasLevelResult(levels[0]));

            ScoreSystem.SaveLevelResult(levels[0], new ScoreSystem.LevelResult { bestScore = 1234, starsReached = 2, objectiveCompleted = true });
            ScoreSystem.SaveLevelResult(levels[1], new ScoreSystem.LevelResult { starsReached = 3 });
            // Saving the same challenge result twice must not add to the totals a second time.
            ScoreSystem.SaveLevelResult(levels[1], new ScoreSystem.LevelResult { starsReached = 3 });
            // The star total of 2 comes from the normal level alone; the challenge level's three
            // stars do not add to it.
            Assert.Equal((2, 4, 2), (ScoreSystem.GetTotalStars(), ScoreSystem.GetTotalDiamonds(), diamondEvents));
            ScoreSystem.SpendDiamonds(3);
            NextRun();

            levels = Manifest();
            // Spending 3 of the 4 diamonds leaves 1 available after the restart, while the star
            // total stays 2.
            Assert.Equal((2, 1), (ScoreSystem.GetTotalStars(), ScoreSystem.GetAvailableDiamonds()));
            var result = ScoreSystem.GetLevelResult(levels[0]);
            // mouseFound was never set, so it reads back as false.
            Assert.Equal((1234, 2, true, false), (result.bestScore, result.starsReached, result.objectiveCompleted, result.mouseFound));

            // Results are kept per profile: under another profile name the same level has no
            // result.
            PlayerPrefs.SetString("CurrentProfileName", "Guest");
            Assert.Equal(0, ScoreSystem.GetTotalStars());
            Assert.False(ScoreSystem.HasLevelResult(levels[0]));
            // Removing the key goes back to the default profile, whose data is still there.
            PlayerPrefs.DeleteKey("CurrentProfileName");
            Assert.True(ScoreSystem.HasLevelResult(levels[0]));

            // A stored value that cannot be read back gives a null result instead of an exception.
            PlayerData.SaveString(ScoreSystem.KeyForLocationAndBalancing(levels[0].location, levels[0]), "ScoreSystem+LevelResult, Game|#");
            Assert.Null(ScoreSystem.GetLevelResult(levels[0]));
            // ClearLevelData removes the entry, so the level then has no result at all.
            ScoreSystem.ClearLevelData(levels[0]);
            Assert.False(ScoreSystem.HasLevelResult(levels[0]));
        }

        [Fact]
        public void SavedSettingsKeepTheirValueAcrossRuns()
        {
            var levels = Manifest();
            Assert.Null(WorldMap_UI.lastSelectedlevel);
            // On first start the quality is High and still being probed.
            Assert.Equal((true, Quality.High), (PerformanceManager.IsProbing, PerformanceManager.CurrentQuality));

            WorldMap_UI.lastSelectedlevel = levels[1];
            // A user choice of 1f gives Medium and ends probing, and both values persist.
            PerformanceManager.UserSetQuality(1f);
            NextRun();

            levels = Manifest();
            // The saved selection resolves to the new run's asset, so the same object is expected.
            Assert.Same(levels[1], WorldMap_UI.lastSelectedlevel);
            Assert.Equal((false, Quality.Medium), (PerformanceManager.IsProbing, PerformanceManager.CurrentQuality));
        }
    }
}
