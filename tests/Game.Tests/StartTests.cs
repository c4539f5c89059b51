/*
 * Start-up tests that register the example game's scenes, load scene 0 and run frames until the
 * game reaches a state. A saved PLAYED_INTRO_KEY sends a returning player to the world map;
 * without it, a first launch plays the intro and the first level through to its result popup.
 * Program drives the player's input and describes UI objects as text. State reads which of four
 * animator states the loading canvas is in.
 */
using ELRENOR;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game started as the engine starts it: scene 0, then frames (example/).</summary>
    public class StartTests : GameTest
    {
        public override void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            LevelScheduler.StopCurrentLevel();
            base.Dispose();
        }

        [Fact]
        public void AReturningPlayerStartsOnTheWorldMapWithTheLevelsOpenToHim()
        {
            // Saving 1 under PLAYED_INTRO_KEY marks the intro as played before the scenes load.
            PlayerData.SaveInt(GameStart.PLAYED_INTRO_KEY, 1);
            GameScenes.Register();
            SceneManager.LoadScene(0);

            Assert.True(Host.RunUntil(() => MainScreenController.Instance, 600));
            Host.RunSeconds(2);
            AssertNoExceptionButTheAdEngines();
            Assert.Same(LevelsManifest.Instance.GetLocations()[0], Location.GetCurrentLocation());
            // No level runs on the map, and the loading canvas has closed.
            Assert.False(LevelScheduler.Instance);
            Assert.Equal("Closed", State(GameObject.Find("LoadingCanvas").GetComponent<Animator>()));
            var days = Object.FindObjectsOfType<WorldMapDayButton_UI>();
            // Day 1 is open and day 2 is locked, both with no stars.
            Assert.Equal(new[] { "world map: day 1 open, 0 star(s)", "world map: day 2 locked, 0 star(s)" },
                System.Array.ConvertAll(days, Program.Describe));
        }

        [Fact]
        public void AFirstLaunchPlaysTheIntroThenTheFirstLevelWhoseCustomersAreServedToItsResult()
        {
            bool introFinished = false, finished = false;
            int checkedOut = 0, hearts = 0;
            using (GameEventSystem.Context(this))
            {
                GameEventSystem.Events.gameIntroFinished.AddListener(() => introFinished = true);
                GameEventSystem.Events.levelFinished.AddListener(() => finished = true);
                GameEventSystem.Events.customerHeartCheckedout.AddListener(c => hearts++);
                GameEventSystem.Events.customerCheckout.AddListener(c => checkedOut++);
            }
            // as if an earlier play of the level had paid its first star
            PlayerData.SaveInt("BalanceMoney_Level1", 1);
            GameScenes.Register();
            SceneManager.LoadScene(0);

            // Program.Play is called on every check until a scheduler with a result popup exists,
            // with a bound of 3000.
            Assert.True(Host.RunUntil(() => { Program.Play(); return LevelScheduler.Instance && LevelScheduler.Instance.GetResultPopup(); }, 3000));
            Host.RunSeconds(2);
            AssertNoExceptionButTheAdEngines();
            Assert.True(introFinished && finished);
            var level = LevelScheduler.Instance.CurrentLevel;
            Assert.Equal(1, level.levelNumber);
            Assert.True(LevelScheduler.Instance.GetResultPopup() is EndOfShiftPopup popup && popup.isActiveAndEnabled);
            // both customers were served at the desk and checked out at the till, each heart paying its points
            Assert.Equal(2, checkedOut);
            Assert.Equal(6, hearts);
            Assert.Empty(Object.FindObjectsOfType<Customer>());
            int score = AutoSingleton<ScoreSystem>.Instance.GetScore();
            // The score is the mouse-finding bonus plus heart points for each checked-out heart:
            // with 6 hearts, scoreForFindingMouse + 6 * heartPoints.
            Assert.Equal(GameParameters.Instance.scoreForFindingMouse + hearts * GameParameters.Instance.heartPoints, score);
            Assert.Equal(LevelScheduler.GetStarsObtained(level, score), ScoreSystem.GetLevelResult(level).starsReached);
            Assert.Equal(3, ScoreSystem.GetLevelResult(level).starsReached);
            // only the two stars beyond the one paid before are paid now
            Assert.Equal(2 * GameParameters.Instance.moneyForEachStarReached, PlayerData.LoadInt("PlayerMoney"));
            // the popup, which opens at once, fills its bar up to the score and lights the stars
            var bar = LevelScheduler.Instance.GetResultPopup().transform.Find("ScoreBar");
            Assert.True(Host.RunUntil(() => bar.Find("Score").GetComponent<TMPro.TextMeshProUGUI>().text == score.ToString(), 600));
            // Star1, Star2 and Star3 must each show their Filled child.
            Assert.All(new[] { 1, 2, 3 }, i => Assert.True(bar.Find("Star" + i + "/Filled").gameObject.activeSelf));
        }

        [Fact]
        public void CarlLeftUnclickedStaysShownForHisAppearanceTimeThenHides()
        {
            GameScenes.Register();
            SceneManager.LoadScene(0);
            FindTheMouseGame carl = null;
            // Carl counts as shown while layer 0 of his animator is in the Shown state.
            System.Func<bool> shown = () => carl.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Shown");

            Assert.True(Host.RunUntil(() => (carl = Object.FindObjectOfType<FindTheMouseGame>()) && shown(), 3000));
            float from = Time.time;
            Assert.True(Host.RunUntil(() => !shown(), 600));
            // Duration is divided by 1000, so it is taken as milliseconds, and the hide must come
            // within 0.1 s of it.
            Assert.InRange(Time.time - from, carl.appearances.Duration / 1000f - 0.1f, carl.appearances.Duration / 1000f + 0.1f);
        }

        static string State(Animator animator)
        {
            // The first of the four names that layer 0's current state matches is returned, or
            // null if it matches none.
            foreach (var name in new[] { "Closed", "Open", "Opened", "Close" })
                if (animator.GetCurrentAnimatorStateInfo(0).IsName(name))
                    return name;
            return null;
        }
    }
}
