/*
 * Plays the example scenes' first level with no player input, feeding counters from game events,
 * and checks how its unserved customers behave until the result popup appears. The listeners are
 * registered under this test's event context, so Dispose can remove them all before it stops the
 * level.
 */
using ELRENOR;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The first level's customers when nobody serves them (the scenes of example/).</summary>
    public class ServiceTests : GameTest
    {
        /// <summary>
        /// Listeners are removed before the level is stopped, so stopping it cannot add to this
        /// test's counters; base cleanup runs last.
        /// </summary>
        public override void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            LevelScheduler.StopCurrentLevel();
            base.Dispose();
        }

        [Fact]
        public void UnservedCustomersWaitTheirTurnLoseTheirHeartsAndLeaveAngryWithoutScoring()
        {
            int angry = 0, left = 0, checkedOut = 0, drops = 0, benched = 0;
            using (GameEventSystem.Context(this))
            {
                GameEventSystem.Events.OnCustomerRageQuit.AddListener(c => angry++);
                GameEventSystem.Events.customerExit.AddListener(c => left++);
                GameEventSystem.Events.customerCheckout.AddListener(c => checkedOut++);
                GameEventSystem.Events.moodDecreased.AddListener(c => drops++);
                // Only leaving a WaitingStation counts as benched; leaving the desk or any other
                // station adds 0.
                GameEventSystem.Events.CustomerLeaveStation.AddListener(s => benched += s is WaitingStation ? 1 : 0);
            }
            GameScenes.Register();
            SceneManager.LoadScene(0);

            // Waits, up to the limit of 3000 given to Host.RunUntil, until the scheduler exists
            // and shows its result popup, which marks the end of the level.
            Assert.True(Host.RunUntil(() => LevelScheduler.Instance && LevelScheduler.Instance.GetResultPopup(), 3000));
            AssertNoExceptionButTheAdEngines();
            // the second one, finding the desk taken, waits on the bench until the first one leaves it
            Assert.Equal(new[] { 2, 2, 0, 2, 1 }, new[] { angry, left, checkedOut, drops, benched });
            // No customer checked out, so no points were scored.
            Assert.Equal(0, AutoSingleton<ScoreSystem>.Instance.GetScore());
            var desk = GameObject.Find("Desk").GetComponent<Station>();
            Assert.True(desk.IsFree());
        }
    }
}
