/*
 * Tests the cheat menu of a development build. The constructor turns Host.DebugBuild on, and
 * Dispose turns it off, re-enables cheat keys and stops any running level so none of this leaks
 * into other tests. One test opens the menu with F1 during a level and runs cheats by clicking
 * their GUI buttons; one checks that an unknown cheat logs an error and that F1 is ignored while
 * keys are inactive; one loads the real scenes as a player build and checks that the paywall
 * holds.
 */
using System.Reflection;
using ELRENOR;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The cheat menu of a development build; a player build has none.</summary>
    public class CheatTests : GameTest
    {
        public CheatTests()
        {
            Host.DebugBuild = true;
        }

        public override void Dispose()
        {
            Host.DebugBuild = false;
            BaseCheatManager.keysActive = true;
            LevelScheduler.StopCurrentLevel();
            base.Dispose();
        }

        [Fact]
        public void F1OpensTheMenuAndItsButtonsRunTheCheats()
        {
            Button button = null;
            Levels.Start(scene: () =>
            {
                new GameObject("Score").AddComponent<ScoreSystem>();
                new GameObject("Shop").AddComponent<Shop>();
                var disabler = new GameObject("ShopButton").AddComponent<ShopButtonTutorialDisabler>();
                button = disabler.gameObject.AddComponent<Button>();
                // The disabler's private Button field is filled by reflection; the assertion below
                // expects the button to start non-interactable.
                typeof(ShopButtonTutorialDisabler).GetField("Button", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(disabler, button);
            });
            Assert.False(button.interactable);
            var menu = CheatManager.Instance;
            Host.Key(KeyCode.F1);
            // One frame lets the key press be read and the menu open.
            Host.Step();
            Assert.True(menu.Show);

            // money, score (a level is being played) and time; the menu stays open for more
            foreach (var cheat in new[] { "GiveMoney", "IncreaseScoreBy100", "SpeedUpTime" })
            {
                // Each click is followed by a frame so the GUI pass can handle it.
                Host.ClickGUI(cheat);
                Host.Step();
            }
            // Expected after one click each: 1000 money, a score of 100 and a time scale of 2.
            Assert.Equal(1000, Shop.Instance.currentPlayerMoney);
            Assert.Equal(100, ScoreSystem.Instance.GetScore());
            Assert.Equal(2f, Time.timeScale);
            Assert.True(menu.Show);

            // the shop's unlock closes the menu
            Host.ClickGUI("UnlockShop");
            Host.Step();
            Assert.True(button.interactable);
            Assert.False(menu.Show);
            // Host.Exceptions gathers exceptions thrown during the frames; none is expected.
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AnUnknownCheatIsAnErrorAndF1DoesNothingWhileThePlayerTypes()
        {
            int errors = 0;
            // Counts error logs only; an unknown cheat logs exactly one and leaves the menu
            // closed.
            Application.logMessageReceived += (c, s, t) => { if (t == LogType.Error) errors++; };
            var menu = CheatManager.Instance;
            menu.StartCheat("NoSuchCheat");
            Assert.False(menu.Show);
            Assert.Equal(1, errors);

            // With keys inactive F1 is ignored; Dispose sets this back to true for the next tests.
            BaseCheatManager.keysActive = false;
            Host.Key(KeyCode.F1);
            Host.Step();
            Assert.False(menu.Show);
        }

        [Fact]
        public void APlayerBuildHasNoCheatsAndThePaywallHolds()
        {
            Host.DebugBuild = false;
            PlayerData.SaveInt(GameStart.PLAYED_INTRO_KEY, 1);
            GameScenes.Register();
            // Gives the second level of the second location the first number past the free levels,
            // making it a paid level.
            LevelsManifest.Instance.GetLocations()[1].levels[1].balancing.levelNumber = obrario.Vending.getNumberOfFreeLevels() + 1;
            SceneManager.LoadScene(0);
            Assert.True(Host.RunUntil(() => MainScreenController.Instance, 600));
            Host.RunSeconds(4);
            // The first day button found; Program.Describe ends its text with the paywall state
            // and the star count.
            var day = Object.FindObjectsOfType<WorldMapDayButton_UI>()[0];
            Assert.EndsWith("behind the paywall, 0 star(s)", Program.Describe(day));

            // F1, the cheat itself, and the menu shown as the pause menu's cheat button shows it
            var menu = CheatManager.Instance;
            Host.Key(KeyCode.F1);
            Host.Step();
            Assert.False(menu.Show);
            // Three routes are tried: F1, StartCheat called directly, and a click with the menu
            // forced open. None of them sets cheatPaywall, and the day still reads as behind the
            // paywall.
            menu.StartCheat("RemovePaywall");
            menu.Show = true;
            Host.ClickGUI("RemovePaywall");
            Host.Step();
            Host.RunSeconds(4);
            Assert.False(WorldMapDayButton_UI.cheatPaywall);
            // A Unity object converts to true while it has not been destroyed, so the day button
            // survived the clicks and the frames.
            Assert.True(day);
            Assert.EndsWith("behind the paywall, 0 star(s)", Program.Describe(day));
        }
    }
}
