using System.Reflection;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CheatTests : GameTest
    {
        public override void Dispose()
        {
            BaseCheatManager.keysActive = true;
            base.Dispose();
        }

        [Fact]
        public void TheChosenCheatRuns()
        {
            Button button = null;
            GameObject lockObj = null;
            Host.Build(() =>
            {
                var disabler = new GameObject("ShopButton").AddComponent<ShopButtonTutorialDisabler>();
                button = disabler.gameObject.AddComponent<Button>();
                lockObj = new GameObject("Lock");
                typeof(ShopButtonTutorialDisabler).GetField("Button", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(disabler, button);
                typeof(ShopButtonTutorialDisabler).GetField("lockObj", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(disabler, lockObj);
            });
            Assert.False(button.interactable);
            Assert.True(lockObj.activeSelf);

            var menu = CheatManager.Instance;
            menu.Show = true;
            menu.StartCheat("CompleteObjective");
            Assert.True(ScoreSystem.Instance.HasCompletedObjective);
            Assert.True(menu.Show);

            menu.StartCheat("UnlockShop");
            Assert.True(button.interactable);
            Assert.False(lockObj.activeSelf);
            Assert.False(menu.Show);
        }

        [Fact]
        public void ACheatWithArgumentsWaitsInTheMenuForThem()
        {
            int opened = 0, errors = 0;
            GameEventSystem.Events.aboutToOpenMinigame.AddListener(g => opened++);
            Application.logMessageReceived += (c, s, t) => { if (t == LogType.Error) errors++; };
            Host.Build(() => new GameObject("Launcher").AddComponent<MiniGameCheatLauncher>());
            var menu = CheatManager.Instance;
            Assert.True(menu.Show);
            Assert.Equal(0, opened);

            menu.Show = false;
            menu.StartCheat("NoSuchCheat");
            Assert.False(menu.Show);
            Assert.Equal(1, errors);

            Host.Key(KeyCode.F1);
            Host.Step();
            Assert.True(menu.Show);
            BaseCheatManager.keysActive = false;
            Host.Key(KeyCode.F1);
            Host.Step();
            Assert.True(menu.Show);
        }
    }
}
