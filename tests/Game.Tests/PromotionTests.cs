/*
 * Tests the game's promotion hooks against native test functions that record every promotion
 * request and tracked event. Each test notes the current counts, drives the game, then compares
 * only the entries added since. Asked formats a PromotionEvent into the same space-separated
 * string the native side returns, so expected and recorded requests compare as strings. Two tests
 * load the real scenes; the others call the wrapper coroutines or the mobile handler directly.
 * Dispose stops any running level before the base teardown.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using ELRENOR;
using Example;
using obrario;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class PromotionTests : GameTest
    {
        /// <summary>
        /// "__Internal" binds to functions linked into the running process itself.
        /// </summary>
        [DllImport("__Internal")]
        static extern int PellaNoTest_promotionCount();

        [DllImport("__Internal")]
        static extern string PellaNoTest_promotionEvent(int index);

        [DllImport("__Internal")]
        static extern int PellaNoTest_trackedEventCount();

        [DllImport("__Internal")]
        static extern string PellaNoTest_trackedEventName(int index);

        [DllImport("__Internal")]
        static extern string PellaNoTest_trackedEventParam(int index, string paramName);

        public override void Dispose()
        {
            LevelScheduler.StopCurrentLevel();
            base.Dispose();
        }

        /// <summary>A promotion event as the SDK stand-in reads it back.</summary>
        static string Asked(PromotionEvent e)
        {
            // The string is the type's integer, a space, the status's integer, a space, then
            // chapter, number and the level type's integer joined by underscores.
            return (int)e.type + " " + (int)e.status + " " + e.level.chapter + "_" + e.level.number + "_" + (int)e.level.type;
        }

        static string[] AskedSince(int first)
        {
            // The native counts keep growing across tests, so only indices from first up to count
            // minus one are read; for example, first 4 and a count of 6 read events 4 and 5.
            return Enumerable.Range(first, PellaNoTest_promotionCount() - first).Select(PellaNoTest_promotionEvent).ToArray();
        }

        static LevelFinishedEventData Finished(bool won, Level level)
        {
            return new LevelFinishedEventData { won = won, stars = 1, level = level };
        }

        [Fact]
        public void EveryPromotionHookLetsTheGameGoOn()
        {
            CoroutineStarter runner = null;
            Host.Build(() =>
            {
                // the wrapper picks its handler by the config, as the purchase side does
                new GameObject("Config").AddComponent<Config>();
                runner = new GameObject("Runner").AddComponent<CoroutineStarter>();
            });
            int done = 0;
            // done rises only after a hook's enumerator has finished, so it reaches 4 only when
            // all four hooks have let the game go on.
            IEnumerator Wait(IEnumerator hook)
            {
                yield return hook;
                done++;
            }

            runner.StartCoroutine(Wait(PellaNoPromotionWrapper.OnMainMenu()));
            runner.StartCoroutine(Wait(PellaNoPromotionWrapper.OnLevelFinished(Finished(true, new Level(1, 3, LevelType.kLevelNormal)))));
            runner.StartCoroutine(Wait(PellaNoPromotionWrapper.OnGameEndPreCredits()));
            runner.StartCoroutine(Wait(PellaNoPromotionWrapper.OnGameEndPostCredits()));

            Assert.True(Host.RunUntil(() => done == 4, 10));
        }

        [Fact]
        public void AFirstLaunchAsksTheSdkForTheLevelEndsPromotionThenTheMapsAndTracksTheLevel()
        {
            // Both counts are taken before any scene loads, so the assertions see only this run's
            // requests and events.
            int asked = PellaNoTest_promotionCount(), tracked = PellaNoTest_trackedEventCount();
            GameScenes.Register();
            SceneManager.LoadScene(0);

            // the first level played to its result (Carl found, 3 stars); Continue leads to the world map
            Assert.True(Host.RunUntil(() => { Program.Play(); return LevelScheduler.Instance && LevelScheduler.Instance.GetResultPopup(); }, 3000));
            // Two seconds on the result popup with no new request show that the level-end request
            // waits for Continue.
            Host.RunSeconds(2);
            Assert.Empty(AskedSince(asked));
            Host.Click(LevelScheduler.Instance.GetResultPopup().transform.Find("Continue").gameObject);
            Assert.True(Host.RunUntil(() => MainScreenController.Instance, 600));
            // One more step lets the map send its main-menu request.
            Host.Step();

            // The level end is asked for before the map's main menu.
            Assert.Equal(new[] { Asked(PromotionEvent.LevelEndWon(new Level(1, 1, LevelType.kLevelNormal))), Asked(PromotionEvent.MainMenu()) }, AskedSince(asked));
            // Exactly one event is tracked for the level, with its level key, stars and mouse flag
            // as strings.
            Assert.Equal(tracked + 1, PellaNoTest_trackedEventCount());
            Assert.Equal("levelCompleted", PellaNoTest_trackedEventName(tracked));
            Assert.Equal("1_1_story", PellaNoTest_trackedEventParam(tracked, "level"));
            Assert.Equal("3", PellaNoTest_trackedEventParam(tracked, "stars"));
            Assert.Equal("true", PellaNoTest_trackedEventParam(tracked, "mouse"));
            AssertNoExceptionButTheAdEngines();
        }

        [Fact]
        public void TheMapAsksTheSdkForThePromotionsBeforeAndAfterTheCreditsOnceTheLastLevelHasAResult()
        {
            int asked = PellaNoTest_promotionCount();
            // Marking the intro as played lets the start go straight on to the map.
            PlayerData.SaveInt(GameStart.PLAYED_INTRO_KEY, 1);
            GameScenes.Register();
            // A result on the location at index 1, level index 2, is the one that makes the map
            // open the credits by itself.
            ScoreSystem.SaveLevelResult(LevelsManifest.Instance.GetLocations()[1].levels[2].balancing, new ScoreSystem.LevelResult { starsReached = 1 });
            SceneManager.LoadScene(0);

            CreditsPopup credits = null;
            Assert.True(Host.RunUntil(() => credits = UnityEngine.Object.FindObjectOfType<CreditsPopup>(), 600));
            Assert.Equal(new[] { Asked(PromotionEvent.MainMenu()), Asked(PromotionEvent.GameEndPreCredits()) }, AskedSince(asked));
            Host.RunSeconds(1);
            credits.Close();
            // The post-credits request comes only once the credits are closed, as the third new
            // entry.
            Assert.True(Host.RunUntil(() => AskedSince(asked).Length == 3, 600));
            Assert.Equal(Asked(PromotionEvent.GameEndPostCredits()), AskedSince(asked)[2]);
            AssertNoExceptionButTheAdEngines();
        }

        [Fact]
        public void TheSdkHandlerCallsBackOnceWhenNoPromotionShowsOrWhenItFails()
        {
            // The handler is built directly, with no scene, so each callback is counted
            // synchronously.
            var handler = new PellaNoEventsMobile();
            int calls = 0;
            Action callback = () => calls++;

            handler.OnMainMenu(callback);
            handler.OnGameEndPreCredits(callback);
            handler.OnGameEndPostCredits(callback);
            handler.OnLevelFinished(Finished(true, new Level(1, 3, LevelType.kLevelNormal)), callback);
            handler.OnLevelFinished(Finished(false, new Level(1, 3, LevelType.kLevelChallenge)), callback);
            // Five hooks give five calls: each calls back exactly once, whatever the level type or
            // outcome.
            Assert.Equal(5, calls);

            // a level end without its level cannot be sent: the game goes on all the same
            handler.OnLevelFinished(Finished(false, null), callback);
            Assert.Equal(6, calls);

            // a callback that throws is logged, and not called a second time
            handler.OnMainMenu(() => { calls++; throw new InvalidOperationException(); });
            // The throwing callback counts once, so calls goes from 6 to 7 and not to 8.
            Assert.Equal(7, calls);
        }
    }
}
