using System;
using System.Collections;
using obrario;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PromotionTests : GameTest
    {
        static LevelFinishedEventData Finished(bool won, Level level)
        {
            return new LevelFinishedEventData { won = won, stars = 1, level = level };
        }

        [Fact]
        public void EveryPromotionHookLetsTheGameGoOn()
        {
            CoroutineStarter runner = null;
            Host.Build(() => runner = new GameObject("Runner").AddComponent<CoroutineStarter>());
            int done = 0;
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
        public void TheSdkHandlerCallsBackOnceWhenNoPromotionShowsOrWhenItFails()
        {
            var handler = new PellaNoEventsMobile();
            int calls = 0;
            Action callback = () => calls++;

            handler.OnMainMenu(callback);
            handler.OnGameEndPreCredits(callback);
            handler.OnGameEndPostCredits(callback);
            handler.OnLevelFinished(Finished(true, new Level(1, 3, LevelType.kLevelNormal)), callback);
            handler.OnLevelFinished(Finished(false, new Level(1, 3, LevelType.kLevelChallenge)), callback);
            Assert.Equal(5, calls);

            // a level end without its level cannot be sent: the game goes on all the same
            handler.OnLevelFinished(Finished(false, null), callback);
            Assert.Equal(6, calls);

            // a callback that throws is logged, and not called a second time
            handler.OnMainMenu(() => { calls++; throw new InvalidOperationException(); });
            Assert.Equal(7, calls);
        }
    }
}
