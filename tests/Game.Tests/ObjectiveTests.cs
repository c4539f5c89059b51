/*
 * Tests level objectives by starting a level through Play. Play builds a score system and the
 * objective under test, gives it a gauge prefab and an empty list of progress events, then
 * subscribes to objectiveEnded so each ending is recorded in `ended` with its success flag. Each
 * test raises game events or advances simulated time through Host, then checks the order and
 * outcome of the endings, the score, and side effects such as shown buttons, balloons and the hint
 * pointer. Dispose removes this test's listeners and stops the level, so the next test starts with
 * no level running. Some tests drive the example's levels, or two levels in a row, to check what
 * the score system keeps across them.
 */
using System.Collections.Generic;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>A level's objective, driven by the game's events, and what the score makes of its end.</summary>
    public class ObjectiveTests : GameTest
    {
        /// <summary>
        /// Every ending in the order raised, with IsSuccessfull read when the event fires.
        /// Assertions compare the whole list, so an objective that ended twice would show up as a
        /// second entry, and one that never ended would be missing.
        /// </summary>
        readonly List<(BaseObjective objective, bool success)> ended = new List<(BaseObjective, bool)>();

        /// <summary>
        /// Listeners added under this test's context are removed first, then the running level is
        /// stopped, and the base cleanup runs last.
        /// </summary>
        public override void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            LevelScheduler.StopCurrentLevel();
            base.Dispose();
        }

        /// <summary>A level holding the objective T (its gauge a popup prefab) with these settings.</summary>
        T Play<T>(BaseObjectiveSettings settings, System.Action<T> setup = null) where T : BaseObjective
        {
            T objective = null;
            // The first callback gives the level its objective settings, which is null for tests
            // that configure the objective through its fields instead; the second builds the
            // level's objects.
            Levels.Start(b => b.ObjectiveSettings = settings, () =>
            {
                // The ScoreSystem is built in the same callback, ahead of the objective, so Score
                // and HasCompletedObjective read the instance of this level.
                new GameObject("ScoreSystem").AddComponent<ScoreSystem>();
                objective = new GameObject(typeof(T).Name).AddComponent<T>();
                Levels.Set(objective, "gauge", Gauge());
                // Progress events start empty; the hidden-object test replaces them in its setup,
                // which runs after this line.
                objective.progressEvents = new BaseObjective.ProgressEvent[0];
                // Setup runs after the gauge and the progress events are set, so it can override
                // them or add a second objective to the same level.
                setup?.Invoke(objective);
            });
            // The listener is added after Levels.Start returns, so an ending raised while the
            // level was being built would not be recorded.
            using (GameEventSystem.Context(this))
                GameEventSystem.Events.objectiveEnded.AddListener(o => ended.Add((o, o.IsSuccessfull)));
            // The objective is assigned inside the build callback, so it holds the component only
            // once that callback has run.
            return objective;
        }

        static ObjectiveGauge Gauge()
        {
            // A prefab carrying an ObjectiveGauge, with one child per element. The text, icon,
            // result image and bracket go into their fields by name through Levels.Set;
            // progressImage is assigned directly.
            var gauge = Host.CreatePrefab("Gauge", typeof(RectTransform), typeof(ObjectiveGauge));
            var ui = gauge.GetComponent<ObjectiveGauge>();
            Levels.Set(ui, "objectiveDescription", Host.CreateChild(gauge.transform, "Text", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Levels.Set(ui, "objectiveImage", Host.CreateChild(gauge.transform, "Icon", typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            Levels.Set(ui, "resultImage", Host.CreateChild(gauge.transform, "Result", typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            Levels.Set(ui, "bracket", Host.CreateChild(gauge.transform, "Bracket", typeof(RectTransform)));
            ui.progressImage = Host.CreateChild(gauge.transform, "Fill", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            return ui;
        }

        /// <summary>
        /// Read anew on each use, so a value saved in a local, as `before` is, works as a snapshot
        /// to compare against.
        /// </summary>
        static int Score => AutoSingleton<ScoreSystem>.Instance.GetScore();

        [Fact]
        public void ServesInARowCountOnlyWholeChainsAndCompleteWithTheObjectiveBonus()
        {
            // Two serves are needed, and each serve is a chain of two; MaxCount reports the
            // serves, not the combos.
            var objective = Play<ServeInARowObjective>(Host.CreateAsset<ServeInARowObjectiveSettings>(s => { s.ServesCount = 2; s.ServiceChainLength = 2; }));
            Assert.Equal(2, objective.MaxCount);
            // The combo score table is set after Play. The expected total is taken from
            // ScoreForServiceChainCombo(4) rather than written as a number, so the check holds
            // whatever entry of the table that call picks.
            Levels.Set(GameParameters.Instance, "serviceChainComboScore", new[] { 10, 20, 30, 40 });
            var events = GameEventSystem.Events;
            events.serviceChainCombo.Invoke(1);
            events.serviceChainCombo.Invoke(2);
            // Combos 1 to 3 leave it open. Combo 4 ends it, which fits one serve counted for each
            // whole chain of two, at combos 2 and 4.
            events.serviceChainCombo.Invoke(3);
            Assert.Empty(ended);
            // Taken just before the last combo, so points from the earlier combos stay out of the
            // comparison.
            int before = Score;
            events.serviceChainCombo.Invoke(4);
            Assert.Equal(new[] { (objective as BaseObjective, true) }, ended);
            // A single event adds the combo's own score and the objective's bonus together.
            Assert.Equal(before + GameParameters.Instance.ScoreForServiceChainCombo(4) + objective.scoreForObjective, Score);
            Assert.True(AutoSingleton<ScoreSystem>.Instance.HasCompletedObjective);
            // An event after the end records no second ending.
            events.serviceChainCombo.Invoke(6);
            Assert.Single(ended);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void OnlyTheListedCocktailsCountTowardTheCreations()
        {
            var objective = Play<CreateCocktailsObjective>(Host.CreateAsset<CreateCocktailsObjectiveSettings>(s =>
            {
                s.creationsCount = 2;
                // Only RedIce is listed, so the GreenLime creation below counts for nothing. The
                // second RedIce makes two, which completes.
                s.coctailTypes.Add(CoctailController.CoctailType.RedIce);
            }));
            var created = GameEventSystem.Events.cocktailCreated;
            created.Invoke(CoctailController.CoctailType.RedIce);
            created.Invoke(CoctailController.CoctailType.GreenLime);
            Assert.Empty(ended);
            created.Invoke(CoctailController.CoctailType.RedIce);
            Assert.Equal(new[] { (objective as BaseObjective, true) }, ended);
            // The score starts at 0 and creating a cocktail adds nothing here, so the total is the
            // bonus alone.
            Assert.Equal(objective.scoreForObjective, Score);
        }

        [Fact]
        public void KeepInStockFailsWhenAWatchedStockRunsOutAndOtherwiseSucceedsAtTheLevelEnd()
        {
            KeepInStockObjective other = null;
            // No settings asset; the watched product names and the level-end rule are set straight
            // into the fields.
            var objective = Play<KeepInStockObjective>(null, o =>
            {
                // Watched buttons are matched by name: "Limes" is the name of the GameObject
                // created below.
                Levels.Set(o, "productButtonNamesToKeepInStock", new List<string> { "Limes" });
                Levels.Set(o, "atLevelEnd", BaseObjective.AtLevelEnd.Succeed);
                // A second objective in the same level watches Mint. It needs its own empty
                // progress events, because Play sets them only for the objective it returns.
                other = new GameObject("Other").AddComponent<KeepInStockObjective>();
                Levels.Set(other, "productButtonNamesToKeepInStock", new List<string> { "Mint" });
                Levels.Set(other, "atLevelEnd", BaseObjective.AtLevelEnd.Succeed);
                other.progressEvents = new BaseObjective.ProgressEvent[0];
            });
            var limes = new GameObject("Limes").AddComponent<ProductButton>();
            var olives = new GameObject("Olives").AddComponent<ProductButton>();
            limes.hasStock = olives.hasStock = true;
            limes.maxQuantity = 5;
            // A quantity of 1 left after a consumption is not an outage, and Olives is not
            // watched, so neither consumption below ends anything.
            limes.CurrentQuantity = 1;
            var consumed = GameEventSystem.Events.productButtonConsumed;
            consumed.Invoke(limes);
            consumed.Invoke(olives);
            Assert.Empty(ended);
            // With the stock at 0, the next consumption of a watched button fails its objective at
            // once, and the Mint one is untouched.
            limes.CurrentQuantity = 0;
            consumed.Invoke(limes);
            Assert.Equal(new[] { (objective as BaseObjective, false) }, ended);
            // A failure pays no bonus and leaves HasCompletedObjective false.
            Assert.Equal(0, Score);
            Assert.False(AutoSingleton<ScoreSystem>.Instance.HasCompletedObjective);
            // the level's end settles the other one only, with its bonus
            GameEventSystem.Events.levelFinished.Invoke();
            // The first objective has already ended, so levelFinished settles only the open one,
            // with success, because atLevelEnd is Succeed.
            Assert.Equal(new[] { (objective as BaseObjective, false), (other, true) }, ended);
            Assert.Equal(other.scoreForObjective, Score);
            Assert.True(AutoSingleton<ScoreSystem>.Instance.HasCompletedObjective);
        }

        [Fact]
        public void MolesCountOnlyWhenHitWhileShownAndTheLastHitCompletes()
        {
            var points = new List<Transform>();
            var objective = Play<WhackAMoleObjective>(Host.CreateAsset<WhackAMoleObjectiveSettings>(s =>
            {
                s.ObjectsToHitCount = 2;
                // One kind of mole: it first shows after 500 ms, shows again every 1000 ms, and
                // stays 2000 ms.
                s.Objects = new List<WhackAMoleObjectiveSettings.WhackAMoleObjectInfo> { new WhackAMoleObjectiveSettings.WhackAMoleObjectInfo { AppearanceStartDelay = 500, AppearancesDelay = 1000, StayTime = 2000 } };
            }), o =>
            {
                var mole = new GameObject("Mole");
                mole.AddComponent<SpriteRenderer>();
                // The prefab is inactive, so the template itself never appears in the scene as a
                // mole.
                mole.SetActive(false);
                Levels.Set(o, "whackAMoleObjectPrefab", mole);
                for (int i = 0; i < 2; i++)
                {
                    var point = new GameObject("Hole" + i);
                    point.transform.position = new Vector3(i * 3, 0, 0);
                    // Each hole has a GameButton that starts disabled; a hole is showing a mole
                    // exactly while its button is enabled.
                    point.AddComponent<GameButton>().enabled = false;
                    points.Add(point.transform);
                }
                Levels.Set(o, "objectsPoints", new List<Transform>(points));
            });
            // Returns the button of the hole now showing a mole, or null when none is.
            GameButton Shown() => points.Find(p => p.GetComponent<GameButton>().enabled)?.GetComponent<GameButton>();
            // A click on hole 0 before any mole has shown must not count.
            points[0].GetComponent<GameButton>().OnClicked();
            // 0.6 s passes the 500 ms start delay, so one hole is showing.
            Host.RunSeconds(0.6f);
            var hole = Shown();
            Assert.NotNull(hole);
            hole.OnClicked();
            Assert.Null(Shown());
            // A second click on the hole that was just hit, now hidden, adds nothing, so one hit
            // of the two stands.
            hole.OnClicked();
            Assert.Empty(ended);
            // 1.1 s passes the 1000 ms gap before the next appearance; hitting that mole makes the
            // second hit of two.
            Host.RunSeconds(1.1f);
            Shown().OnClicked();
            Assert.Equal(new[] { (objective as BaseObjective, true) }, ended);
            // 3 s is longer than both the gap and the 2 s stay, so if moles still appeared after
            // completion one would be showing now.
            Host.RunSeconds(3);
            Assert.Null(Shown());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void APhoneOpenedBeforeTheFirstMoleLeavesTheMolesComingBackAfterIt()
        {
            var points = new List<Transform>();
            Play<WhackAMoleObjective>(Host.CreateAsset<WhackAMoleObjectiveSettings>(s =>
            {
                // Nine hits are needed, more than the six made below, so the objective stays open
                // for the whole loop.
                s.ObjectsToHitCount = 9;
                s.Objects = new List<WhackAMoleObjectiveSettings.WhackAMoleObjectInfo> { new WhackAMoleObjectiveSettings.WhackAMoleObjectInfo { AppearanceStartDelay = 500, AppearancesDelay = 1000, StayTime = 2000 } };
            }), o =>
            {
                var mole = new GameObject("Mole");
                mole.AddComponent<SpriteRenderer>();
                mole.SetActive(false);
                Levels.Set(o, "whackAMoleObjectPrefab", mole);
                for (int i = 0; i < 2; i++)
                {
                    var point = new GameObject("Hole" + i);
                    point.AddComponent<GameButton>().enabled = false;
                    points.Add(point.transform);
                }
                // The holes keep their default positions.
                Levels.Set(o, "objectsPoints", new List<Transform>(points));
            });
            // the phone opens and closes before the mole first shows
            GameEventSystem.Events.phoneOpened.Invoke();
            GameEventSystem.Events.phoneClosed.Invoke();
            // Six moles in a row must each show within the RunUntil limit once the phone has
            // closed; waiting on a phone that is no longer open would make one of these waits time
            // out.
            for (int i = 0; i < 6; i++)
            {
                Assert.True(Host.RunUntil(() => points.Exists(p => p.GetComponent<GameButton>().enabled), 300));
                points.Find(p => p.GetComponent<GameButton>().enabled).GetComponent<GameButton>().OnClicked();
            }
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void OnlyTheAskedProductServedCountsTowardTheServes()
        {
            Product tea = Host.CreateAsset<Product>(), coffee = Host.CreateAsset<Product>();
            // Two serves of tea are needed.
            var objective = Play<ServeProductsObjective>(Host.CreateAsset<ServeObjectiveSettings>(s => { s.ServesCount = 2; s.product = tea; }));
            var consumed = GameEventSystem.Events.inventoryProductConsumed;
            consumed.Invoke(tea);
            // Coffee is not the asked product, so after tea, coffee only one serve counts. The
            // next tea completes, and a fourth tea adds no second ending.
            consumed.Invoke(coffee);
            Assert.Empty(ended);
            consumed.Invoke(tea);
            consumed.Invoke(tea);
            Assert.Equal(new[] { (objective as BaseObjective, true) }, ended);
        }

        [Fact]
        public void ScatteredItemsAreFoundOnceEachAndOnlyThoseGivenASprite()
        {
            var items = new List<GameButton>();
            var objective = Play<CollectingScatteredItemsObjective>(Host.CreateAsset<CollectingScatteredItemsObjectiveSettings>(s =>
                s.ItemsSprites = new List<Sprite> { Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero), Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero) }),
                o =>
                {
                    for (int i = 0; i < 3; i++)
                    {
                        var item = new GameObject("Item" + i);
                        item.AddComponent<SpriteRenderer>();
                        items.Add(item.AddComponent<GameButton>());
                    }
                    // All three items are handed to the objective.
                    Levels.Set(o, "scatteredObjects", items.GetRange(0, 3));
                });
            // The count to reach follows the sprites, so it is 2 and not 3; the third item, with
            // no sprite, is hidden from the start.
            Assert.Equal(2, objective.MaxCount);
            Assert.False(items[2].gameObject.activeSelf);
            items[0].OnClicked();
            // A found item is hidden, so it cannot be clicked again.
            Assert.False(items[0].gameObject.activeSelf);
            Assert.Empty(ended);
            items[1].OnClicked();
            Assert.Equal(new[] { (objective as BaseObjective, true) }, ended);
            // The items pay nothing themselves: the score is the bonus alone.
            Assert.Equal(objective.scoreForObjective, Score);
        }

        [Fact]
        public void CharlieFailsWhenLeftAloneForTheCountdownAndHisReturnRestartsIt()
        {
            // A countdown of 2 s.
            var objective = Play<CharlieObjective>(null, o => Levels.Set(o, "objectiveCountdownDuration", 2000));
            // 1.5 s is under the countdown, so nothing has ended.
            Host.RunSeconds(1.5f);
            GameEventSystem.Events.charlieAfkState.Invoke(false);
            // After charlieAfkState(false), 3 s pass with no ending, though that is longer than
            // the countdown.
            Host.RunSeconds(3);
            GameEventSystem.Events.charlieAfkState.Invoke(true);
            // Once charlieAfkState(true) is raised the countdown starts over. Had it gone on from
            // the 1.5 s already spent, it would have ended within 0.5 s, before this check at 1.5
            // s.
            Host.RunSeconds(1.5f);
            Assert.Empty(ended);
            // By 2.5 s the 2 s countdown is over and the objective has ended. The extra second
            // checks that it ended only once.
            Host.RunSeconds(1);
            Host.RunSeconds(1);
            // it ends once, not again on every frame after the countdown
            Assert.Equal(new[] { (objective as BaseObjective, false) }, ended);
        }

        [Fact]
        public void CharliesRestFailsWhenCutShortAndSucceedsAtTheLevelEndWhileItsGaugeHolds()
        {
            CharlieRestingObjective quick = null;
            // The slow objective counts down 4 s and the quick one 1 s. Both succeed at the
            // level's end if nothing ended them sooner. The quick one gets its own gauge, since
            // Play gives a gauge only to the objective it returns.
            var slow = Play<CharlieRestingObjective>(null, o =>
            {
                Levels.Set(o, "objectiveCountdownDuration", 4000);
                quick = new GameObject("Quick").AddComponent<CharlieRestingObjective>();
                Levels.Set(quick, "gauge", Gauge());
                Levels.Set(quick, "objectiveCountdownDuration", 1000);
                quick.progressEvents = new BaseObjective.ProgressEvent[0];
                foreach (var c in new[] { o, quick })
                    Levels.Set(c, "atLevelEnd", BaseObjective.AtLevelEnd.Succeed);
            });
            // After 1 s the quick one's gauge is full (1 of 1 s) and the slow one's is a quarter
            // (1 of 4 s).
            Host.RunSeconds(1);
            // the slow one's gauge is not full yet when Charlie stops resting: it fails; the quick one's is
            GameEventSystem.Events.charlieAfkState.Invoke(false);
            Assert.Equal(new[] { (slow as BaseObjective, false) }, ended);
            Host.RunSeconds(0.5f);
            GameEventSystem.Events.charlieAfkState.Invoke(true);
            // With the slow one already ended, the level's end settles only the quick one, and the
            // score is its bonus alone.
            GameEventSystem.Events.levelFinished.Invoke();
            Assert.Equal(new[] { (slow as BaseObjective, false), (quick, true) }, ended);
            Assert.Equal(quick.scoreForObjective, Score);
        }

        /// <summary>
        /// How many times each progress event fired: slot 0 for events below 100%, slot 1 for the
        /// event at 100%.
        /// </summary>
        readonly int[] reached = new int[2];

        BaseObjective.ProgressEvent Reached(float percentage)
        {
            // The slot is picked when the event is built and captured by the listener, so each
            // event always adds to its own slot.
            int i = percentage < 1 ? 0 : 1;
            var e = new BaseObjective.ProgressEvent { percentage = percentage, OnReachedPercentage = new UnityEngine.Events.UnityEvent() };
            e.OnReachedPercentage.AddListener(() => reached[i]++);
            return e;
        }

        [Fact]
        public void HiddenObjectsShowAfterTheDelayAreFoundOnceEachAndFireTheProgressEventsReached()
        {
            var found = new List<Pointable>();
            var objective = Play<HiddenObjectObjective>(null, o =>
            {
                for (int i = 0; i < 2; i++)
                {
                    var go = new GameObject("Hidden" + i);
                    found.Add(go.AddComponent<Pointable>());
                    go.SetActive(false);
                }
                Levels.Set(o, "objectsToFind", found.ToArray());
                // The hidden objects appear 500 ms after the start.
                Levels.Set(o, "delay", 500);
                // Events at 50% and 100%, and 10 points paid for each step of progress.
                o.progressEvents = new[] { Reached(0.5f), Reached(1f) };
                o.scoreForProgress = 10;
            });
            int events = 0;
            using (GameEventSystem.Context(this))
                GameEventSystem.Events.hiddenObjectFound.AddListener(h => events++);
            Assert.False(found[0].gameObject.activeSelf);
            // 0.6 s passes the 500 ms delay, so both objects are showing.
            Host.RunSeconds(0.6f);
            Assert.True(found[0].gameObject.activeSelf && found[1].gameObject.activeSelf);
            found[1].TriggerOnClicked();
            Assert.False(found[1].gameObject.activeSelf);
            // The objective keeps the last found object, here the one just clicked.
            Assert.Same(found[1].gameObject, objective.lastHiddenFound);
            Assert.Empty(ended);
            // the progress reached fires the event set at that percentage, the first step's too
            Assert.Equal(new[] { 1, 0 }, reached);
            found[0].TriggerOnClicked();
            Assert.Equal(new[] { (objective as BaseObjective, true) }, ended);
            // hiddenObjectFound fired once for each of the two objects, and the same object is
            // never counted twice.
            Assert.Equal(2, events);
            Assert.Equal(new[] { 1, 1 }, reached);
            // each step pays its progress points, the end its bonus
            Assert.Equal(2 * 10 + objective.scoreForObjective, Score);
        }

        [Fact]
        public void DataObjectivesEndByTheirTrackersRule()
        {
            Product tea = Host.CreateAsset<Product>(), coffee = Host.CreateAsset<Product>();
            DataObjective stock = null;
            var stars = Play<DataObjective>(null, o =>
            {
                // The stars objective is settled by a ReachXStarsTracker set to two stars; the
                // stock objective is settled by a KeepStockedTracker watching tea only.
                o.tracker = Host.CreateAsset<ReachXStarsTracker>(t => Levels.Set(t, "maxCount", 2));
                stock = new GameObject("Stock").AddComponent<DataObjective>();
                stock.tracker = Host.CreateAsset<KeepStockedTracker>(t => Levels.Set(t, "sources", new[] { tea }));
                stock.progressEvents = new BaseObjective.ProgressEvent[0];
            });
            var score = AutoSingleton<ScoreSystem>.Instance;
            // 150 points are not enough to end it; raising the score to 210 reaches the tracker's
            // rule and completes it.
            score.IncreaseScore(150);
            Assert.Empty(ended);
            score.IncreaseScore(60);
            Assert.Equal(new[] { (stars as BaseObjective, true) }, ended);
            // The bonus is added on top of the 210 raised points.
            Assert.Equal(210 + stars.scoreForObjective, score.GetScore());

            // Builds a stocked button whose loot is the given product, to be passed with
            // consumeItem.
            ProductButton Emptied(Product p)
            {
                var b = new GameObject(p.name).AddComponent<ProductButton>();
                b.hasStock = true;
                b.loot = new LootObject { product = p };
                return b;
            }
            GameEventSystem.Events.consumeItem.Invoke(Emptied(coffee));
            // Coffee is not a watched source, so its consumption ends nothing.
            Assert.Single(ended);
            GameEventSystem.Events.consumeItem.Invoke(Emptied(tea));
            GameEventSystem.Events.levelFinished.Invoke();
            // By the level's end, after tea ran out, the stock objective has failed. The stars
            // objective keeps its earlier place in the list.
            Assert.Equal(new[] { (stars as BaseObjective, true), (stock, false) }, ended);
        }

        [Fact]
        public void ALevelsObjectiveDiamondIsGrantedWhenCompletedAndNotOnAReplayThatMissesIt()
        {
            // the example's first level, its scene holding an objective that succeeds at the level's end when asked
            bool withObjective = true;
            // The listener runs on every level load, so both the first run and the replay build an
            // objective, each with the current value of withObjective.
            using (GameEventSystem.Context(this))
                GameEventSystem.Events.levelLoaded.AddListener(l => Host.Build(() =>
                {
                    var o = new GameObject("Objective").AddComponent<KeepInStockObjective>();
                    // Nothing is watched, so only the level-end rule decides the outcome: Succeed
                    // on the first run, Fail on the replay.
                    Levels.Set(o, "productButtonNamesToKeepInStock", new List<string>());
                    Levels.Set(o, "atLevelEnd", withObjective ? BaseObjective.AtLevelEnd.Succeed : BaseObjective.AtLevelEnd.Fail);
                    o.progressEvents = new BaseObjective.ProgressEvent[0];
                }));
            Example.GameScenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            // Holds the scheduler of the run before, so the wait on the replay skips that
            // scheduler and waits for a new one.
            LevelScheduler played = null;
            for (int run = 1; run <= 2; run++)
            {
                // Keeps calling Play until a scheduler other than the previous one exists and
                // shows its result popup, within the limit of 3000.
                Assert.True(Host.RunUntil(() => { Example.Program.Play(); return LevelScheduler.Instance && LevelScheduler.Instance != played && LevelScheduler.Instance.GetResultPopup(); }, 3000));
                Host.RunSeconds(2);
                // Only the first run completes the objective. Both runs reach three stars.
                Assert.Equal(run == 1, AutoSingleton<ScoreSystem>.Instance.HasCompletedObjective);
                Assert.Equal(3, AutoSingleton<ScoreSystem>.Instance.GetStarsReached());
                // The diamond count is 1 after both runs: it is granted on the completed run and
                // is neither granted again nor taken back on the replay that misses it.
                Assert.Equal(1, PlayerData.LoadInt("PlayerDiamonds", 0));
                // Set before the restart, so the replay's level-load listener builds a failing
                // objective.
                withObjective = false;
                played = LevelScheduler.Instance;
                LevelScheduler.RestartLevel();
            }
            AssertNoExceptionButTheAdEngines();
        }

        [Fact]
        public void ALevelCountsOnlyItsOwnObjectiveThoughTheScoreIsKeptFromTheLevelBefore()
        {
            // the score kept from level to level, as the managers of the game's scene are: a level whose objective
            // succeeds at its end, then the next one, whose objective fails
            Host.RegisterScene(0, "Next", () => { });
            ScoreSystem score = null;
            foreach (var atLevelEnd in new[] { BaseObjective.AtLevelEnd.Succeed, BaseObjective.AtLevelEnd.Fail })
            {
                Levels.Start(null, () =>
                {
                    // The ScoreSystem is created only once and survives scene loads, so the second
                    // level uses the same instance as the first. Unity's null check is false
                    // before the first level.
                    if (!score)
                        Object.DontDestroyOnLoad(score = new GameObject("ScoreSystem").AddComponent<ScoreSystem>());
                    var o = new GameObject("Objective").AddComponent<KeepInStockObjective>();
                    Levels.Set(o, "productButtonNamesToKeepInStock", new List<string>());
                    Levels.Set(o, "atLevelEnd", atLevelEnd);
                    o.progressEvents = new BaseObjective.ProgressEvent[0];
                });
                GameEventSystem.Events.levelFinished.Invoke();
                // The flag follows the current level alone: on the second level it is false,
                // though the first level completed its objective with the same ScoreSystem.
                Assert.Equal(atLevelEnd == BaseObjective.AtLevelEnd.Succeed, score.HasCompletedObjective);
                LevelScheduler.StopCurrentLevel();
                UnityEngine.SceneManagement.SceneManager.LoadScene(0);
                // One frame lets the scene load finish before the next level starts.
                Host.Step();
            }
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AnEmptiedItemsRestockIsHintedOnceDueUntilRestockedAndATutorialHintAtOnce()
        {
            GameObject pointer = null;
            ProductButton limes = null;
            RestockButton crate = null;
            GameButton bell = null;
            Levels.Start(null, () =>
            {
                Levels.Hero();
                pointer = new GameObject("Pointer");
                var hints = new GameObject("Hints");
                Levels.Set(hints.AddComponent<HintManager>(), "hintPointer", pointer);
                hints.AddComponent<RestockHint>();
                hints.AddComponent<TutorialHint>();
                limes = new GameObject("Limes").AddComponent<ProductButton>();
                limes.hasStock = true;
                // One in stock and a maximum of one, so a single consumption empties the limes.
                limes.maxQuantity = limes.initialQuantity = 1;
                limes.gameObject.AddComponent<SpriteRenderer>();
                Levels.Set(limes, "materialControler", limes.gameObject.AddComponent<SimpleInstancedMaterialControl>());
                crate = new GameObject("Crate").AddComponent<RestockButton>();
                // The crate, the bell and the pointer's start all have different positions, so
                // each position check shows which target the pointer is on.
                crate.transform.position = new Vector3(4, 0, 0);
                crate.restock = new Restock { itemButtons = new List<ItemButton> { limes }, quantity = 1 };
                bell = new GameObject("Bell").AddComponent<GameButton>();
                bell.transform.position = new Vector3(-4, 0, 0);
            });
            limes.ConsumeItem();
            // 0.2 s before restockHintAppearanceDelay (in ms) the pointer is still hidden. 0.1 s
            // after that delay it shows, on the crate that restocks the limes.
            Host.RunSeconds(GameParameters.Instance.restockHintAppearanceDelay / 1000f - 0.2f);
            Assert.False(pointer.activeSelf);
            Host.RunSeconds(0.3f);
            Assert.True(pointer.activeSelf);
            Assert.Equal(crate.transform.position, pointer.transform.position);
            // Restocking the emptied item takes the hint down within one frame.
            crate.restock.Execute();
            Host.Step();
            Assert.False(pointer.activeSelf);

            // A tutorial hint moves the pointer to its target within one frame, with no delay.
            GameEventSystem.Events.tutorialHintRequested.Invoke(bell);
            Host.Step();
            Assert.Equal(bell.transform.position, pointer.transform.position);
            GameEventSystem.Events.tutorialHintCloseRequest.Invoke();
            Host.Step();
            Assert.False(pointer.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheHeroMovingFillsTheGaugeAStopHoldsItAWhileAndStandingStillEmptiesItToAFailure()
        {
            // A countdown of 2 s, so the gauge drains 0.5 per second, and fills at the same rate
            // while the hero moves.
            var objective = Play<HeroMovingObjective>(null, o => Levels.Set(o, "objectiveCountdownDuration", 2000));
            var events = GameEventSystem.Events;
            Host.RunSeconds(1);
            events.heroStartsMoving.Invoke(null);
            Host.RunSeconds(0.5f);
            // the gauge stands at 0.75; after a stop it holds for the stay time, then drains in 1.5 s
            events.heroStoppedMoving.Invoke(null);
            // The 2 s hold comes first. Then 1.4 s of a 1.5 s drain leaves 0.05. The next 0.2 s
            // empties the gauge and fails the objective.
            Host.RunSeconds(2 + 1.4f);
            Assert.Empty(ended);
            Host.RunSeconds(0.2f);
            Assert.Equal(new[] { (objective as BaseObjective, false) }, ended);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void MovingOnDuringAStopEndsItsHoldAndTheNextStopHoldsTheFullStayTime()
        {
            var objective = Play<HeroMovingObjective>(null, o => Levels.Set(o, "objectiveCountdownDuration", 2000));
            var events = GameEventSystem.Events;
            Host.RunSeconds(1);
            // stopped with the gauge at 0.5; moving on 1 s later fills it for 0.5 s to 0.75
            events.heroStoppedMoving.Invoke(null);
            // While stopped, the gauge holds at 0.5 for the second before the hero moves on.
            Host.RunSeconds(1);
            events.heroStartsMoving.Invoke(null);
            Host.RunSeconds(0.5f);
            // the second stop holds for the whole stay time, then drains in 1.5 s
            events.heroStoppedMoving.Invoke(null);
            // If the first stop's hold had carried over, with 1 s of it left, the drain would have
            // started 1 s early. The gauge would then be empty before this check, so ended would
            // not be empty.
            Host.RunSeconds(2 + 1.4f);
            Assert.Empty(ended);
            Host.RunSeconds(0.2f);
            Assert.Equal(new[] { (objective as BaseObjective, false) }, ended);
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>A point of the anchor, offset from its owner on the screen, as the editor's anchor tool adds it.</summary>
        static void Point(MonoBehaviour owner, AnchorReference reference, string field, Vector2 offset)
        {
            // The point carries only its screen offset and is added to the reference under the
            // owner and the field's name.
            var point = new AnchorPoint();
            point.ScreenOffset = offset;
            reference.Add(owner, point, field);
        }

        /// <summary>The work gauge a worked-on objective shows, a prefab of the game's parameters.</summary>
        static void WorkGauge()
        {
            // Stored in GameParameters.Instance, not on an objective, so every objective built
            // after this call finds the same prefab.
            var gauge = GameParameters.Instance.workGauge = Host.CreatePrefab("WorkGauge", typeof(RectTransform), typeof(WorkGauge)).GetComponent<WorkGauge>();
            Levels.Set(gauge, "progressImage", Host.CreateChild(gauge.transform, "Fill", typeof(RectTransform), typeof(Image)).GetComponent<Image>());
        }

        /// <summary>A friend in the level, a cinematic character whose attention an objective asks.</summary>
        static CinematicCharacter Friend()
        {
            var friend = new GameObject("Friend");
            // The Character gets a balloon anchor and a model child with an Animator. The
            // CinematicCharacter gets an empty array of material controllers.
            var body = friend.AddComponent<Character>();
            Levels.Set(body, "balloonAnchor", new GameObject("BalloonAnchor").transform);
            var model = Host.CreateChild(friend.transform, "Model");
            Levels.Set(body, "characterTransform", model.transform);
            body.characterAnimator = model.AddComponent<Animator>();
            var c = friend.AddComponent<CinematicCharacter>();
            c.materialControlers = new SimpleInstancedMaterialControl[0];
            return c;
        }

        [Fact]
        public void AttentionDrainsOverItsTimeTheHerosWorkRestoresItAndWhatIsLeftAtTheLevelEndSucceeds()
        {
            RequestAttentionObjective other = null;
            var objective = Play<RequestAttentionObjective>(null, o =>
            {
                Levels.Hero();
                new GameObject("BalloonManager").AddComponent<BalloonManager>();
                WorkGauge();
                other = new GameObject("Other").AddComponent<RequestAttentionObjective>();
                other.progressEvents = new BaseObjective.ProgressEvent[0];
                foreach (var r in new[] { o, other })
                {
                    // Each objective gets its own friend, an empty time of 4 s, a work animation
                    // of 500 ms, and a hero point 2 units to its right.
                    Levels.Set(r, "receiver", Friend());
                    Levels.Set(r, "emptyTime", 4000);
                    r.workAnimation = new TimedAnimation { duration = 500 };
                    Point(r, r.heroPoints, nameof(r.heroPoints), new Vector2(2, 0));
                }
            });
            // The fill image of the work gauge under an objective, searched among inactive
            // children too.
            Image Fill(RequestAttentionObjective r) => r.GetComponentInChildren<WorkGauge>(true).GetComponentInChildren<Image>(true);
            Host.RunSeconds(1 + 2);
            // The split of 1 + 2 s and the range of 0.4 to 0.6 fit a drain that starts after about
            // a second: 2 s of a 4 s empty time leaves 0.5.
            Assert.InRange(Fill(objective).fillAmount, 0.4f, 0.6f);
            objective.OnClicked();
            // The hero's work brings the gauge back to full within the limit of 600.
            Assert.True(Host.RunUntil(() => Fill(objective).fillAmount == 1, 600));
            Host.RunSeconds(1 + 2);
            // Three more seconds empty the other objective, which nobody clicked, so it fails. The
            // refilled one still has some left.
            Assert.Equal(new[] { (other as BaseObjective, false) }, ended);
            GameEventSystem.Events.levelFinished.Invoke();
            // What is left at the level's end succeeds.
            Assert.Equal(new[] { (other as BaseObjective, false), (objective, true) }, ended);
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>The balloon manager, its objective balloon a prefab whose "Close" destroys it with its canvas.</summary>
        static ObjectiveBallon Balloons()
        {
            // The prefab gets an ObjectiveBallon with a fill image.
            var balloon = Host.CreatePrefab("ObjectiveBalloon", typeof(RectTransform), typeof(ObjectiveBallon));
            Levels.Set(balloon.GetComponent<ObjectiveBallon>(), "fillerImage", Host.CreateChild(balloon.transform, "Fill", typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            var c = new AnimatorController();
            // Two triggers, Open and Close. The Open state moves to a Close state, which carries a
            // BalloonDestroyedState, on the Close trigger, then exits.
            foreach (var trigger in new[] { "Open", "Close" })
                c.AddParameter(trigger, AnimatorControllerParameterType.Trigger);
            var open = c.AddState("Open", 0.3f);
            open.AddTransition(c.AddState("Close", 0.3f, ScriptableObject.CreateInstance<BalloonDestroyedState>()), "Close").destination.AddExitTransition();
            balloon.AddComponent<Animator>().runtimeAnimatorController = c;
            // The parameters are registered under their resource path before the BalloonManager is
            // created.
            Host.RegisterResource("Parameters/BalloonParameters", Host.CreateAsset<BalloonParameters>(p => p.objectiveBallonPrefab = balloon.GetComponent<ObjectiveBallon>()));
            new GameObject("BalloonManager").AddComponent<BalloonManager>();
            return balloon.GetComponent<ObjectiveBallon>();
        }

        [Fact]
        public void AStoryAskedByItsBalloonIsToldByTheHeroAndTheLastOneCompletes()
        {
            var story = Host.CreateAsset<UnityEngine.Timeline.TimelineAsset>();
            // The story is a 1 s activation clip.
            story.CreateTrack<UnityEngine.Timeline.ActivationTrack>(null, "Show").CreateClip<UnityEngine.Timeline.ActivationPlayableAsset>().duration = 1;
            var objective = Play<TellStoryObjective>(null, o =>
            {
                // A shift of 6 s. Two appearances with no random shift put the requests at 2 s and
                // 4 s.
                Levels.Location.levels[0].balancing.serviceDuration = 6000;
                Levels.Hero();
                Balloons();
                o.pointable = o.gameObject.AddComponent<Pointable>();
                o.appearances = new MultipleAppearanceParameters { Count = 2 };
                Levels.Set(o.appearances, "appearanceRandomTimeShift", 0);
                var director = o.GetComponent<UnityEngine.Playables.PlayableDirector>();
                // With no extrapolation, the director stops at the end of the clip instead of
                // holding or looping.
                director.extrapolationMode = UnityEngine.Playables.DirectorWrapMode.None;
                Levels.Set(o, "director", director);
                Levels.Set(o, "cinematics", new UnityEngine.Playables.PlayableAsset[] { story });
                Point(o, o.balloonPoint, nameof(o.balloonPoint), new Vector2(0, 2));
                Point(o, o.heroPoints, nameof(o.heroPoints), new Vector2(2, 0));
            });
            int told = 0;
            using (GameEventSystem.Context(this))
                GameEventSystem.Events.tellStoryFinished.AddListener(() => told++);
            // the stories are asked at a third and two thirds of the shift
            Host.RunSeconds(1.9f);
            // At 1.9 s nothing is asked. At 2.1 s the first balloon is up, and clicking it has the
            // hero tell the story.
            Assert.Null(Object.FindObjectOfType<ObjectiveBallon>());
            Host.RunSeconds(0.2f);
            Object.FindObjectOfType<ObjectiveBallon>().OnClic();
            Assert.True(Host.RunUntil(() => told == 1, 600));
            // The balloon is taken down once the story is told, and the second one appears at the
            // next appearance.
            Assert.Null(Object.FindObjectOfType<ObjectiveBallon>());
            Assert.True(Host.RunUntil(() => Object.FindObjectOfType<ObjectiveBallon>(), 600));
            Assert.Empty(ended);
            // the second is asked, and a click on the teller tells it too: the last one completes
            objective.OnClicked();
            Assert.True(Host.RunUntil(() => ended.Count > 0, 600));
            Assert.Equal(new[] { (objective as BaseObjective, true) }, ended);
            Assert.Equal(2, told);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ThePetAsksNowAndThenAndEachTimeTheHeroEntertainsItWhileItAsksCountsAStep()
        {
            // Two times of entertaining are needed. The balloon prefab from Balloons is also the
            // objective's own BalloonPrefab.
            var objective = Play<EntertainPetObjective>(Host.CreateAsset<ServeObjectiveSettings>(s => s.ServesCount = 2), o =>
            {
                Levels.Hero();
                Levels.Set(o, "BalloonPrefab", Balloons());
                Levels.Set(o, "canvas", new GameObject("Canvas").transform);
                Levels.Set(o, "petAnimator", new GameObject("Pet").AddComponent<Animator>());
                // The pet first asks at 0.5 s + 1 s = 1.5 s, and each balloon lasts 2 s.
                Levels.Set(o, "startDelay", 500);
                Levels.Set(o, "warningBalloonAppearDelay", 1000);
                Levels.Set(o, "warningBalloonDuration", 2000);
                o.workAnimation = new TimedAnimation { duration = 500 };
                Point(o, o.balloonPoint, nameof(o.balloonPoint), new Vector2(0, 2));
                Point(o, o.heroPoints, nameof(o.heroPoints), new Vector2(2, 0));
            });
            int clicks = 0, progress = 0;
            using (GameEventSystem.Context(this))
            {
                GameEventSystem.Events.objectiveClicked.AddListener(o => clicks++);
                GameEventSystem.Events.objectiveProgress.AddListener(o => progress++);
            }
            bool Asks() => Object.FindObjectOfType<ObjectiveBallon>();
            Host.RunSeconds(1.4f);
            // At 1.4 s it is not yet asking, so this click counts nothing, as clicks still reads 0
            // further down.
            objective.OnClicked();
            Assert.False(Asks());
            Host.RunSeconds(0.2f);
            Assert.True(Asks());
            // left alone it stops asking after the balloon's time, and asks again later
            Host.RunSeconds(2.4f);
            Assert.False(Asks());
            Assert.Equal(0, clicks);
            Host.RunSeconds(0.7f);
            Assert.True(Asks());
            // each time the hero entertains it counts a step, the last completes
            for (int step = 1; step <= 2; step++)
            {
                Assert.Empty(ended);
                Assert.True(Host.RunUntil(Asks, 600));
                objective.OnClicked();
                // Each time of entertaining raises one objectiveProgress, and the second ends the
                // objective with success.
                Assert.True(Host.RunUntil(() => progress == step, 600));
            }
            Assert.Equal(new[] { (objective as BaseObjective, true) }, ended);
            Assert.Equal(2, clicks);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AFixAskedByItsBalloonIsWorkedThroughItsStatesByTheHeroAndCompletesWhenDone()
        {
            // Three states, worked through in order.
            var states = new GameObject[3];
            var objective = Play<FixCreateObjective>(null, o =>
            {
                Levels.Hero();
                Balloons();
                WorkGauge();
                for (int i = 0; i < states.Length; i++)
                    states[i] = new GameObject("State" + i);
                Levels.Set(o, "states", states);
                // A work duration of 2 s.
                Levels.Set(o, "workDuration", 2000);
                Point(o, o.balloonPoint, nameof(o.balloonPoint), new Vector2(0, 2));
                Point(o, o.heroPoints, nameof(o.heroPoints), new Vector2(2, 0));
            });
            int clicks = 0;
            using (GameEventSystem.Context(this))
                GameEventSystem.Events.objectiveClicked.AddListener(o => clicks++);
            // asked after its start delay: a click before its balloon does nothing
            objective.Clicked();
            Host.RunSeconds(1.5f);
            Assert.Equal(0, clicks);
            Assert.NotNull(Object.FindObjectOfType<ObjectiveBallon>());
            // Until it is worked on, only the first state shows.
            Assert.True(states[0].activeSelf && !states[1].activeSelf);
            objective.Clicked();
            // The hero's work moves it to the second state and takes the balloon down.
            Assert.True(Host.RunUntil(() => states[1].activeSelf, 600));
            Assert.Null(Object.FindObjectOfType<ObjectiveBallon>());
            Assert.False(states[0].activeSelf);
            Assert.Empty(ended);
            Assert.True(Host.RunUntil(() => ended.Count > 0, 600));
            Assert.Equal(new[] { (objective as BaseObjective, true) }, ended);
            // It ends with only the last state showing.
            Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(states, g => g.activeSelf));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ARunawayCaughtByTheHeroComesBackAndCountsAndOneThatGetsAwayFails()
        {
            CinematicCharacter kid = null;
            var objective = Play<StayAlertObjective>(null, o =>
            {
                Levels.Hero();
                Balloons();
                Levels.Set(o, "character", kid = Friend());
                var floor = new GameObject("Floor");
                floor.transform.position = new Vector3(0, -6, 0);
                // A floor 6 units down, with a baked NavMeshSurface, gives the runaway somewhere
                // to walk.
                floor.AddComponent<UnityEngine.AI.NavMeshSurface>().BuildNavMesh();
                // The hitbox is a DynamicPointable under the kid, so it moves with the kid.
                new GameObject("Hitbox", typeof(DynamicPointable)).transform.SetParent(kid.transform);
                // Two catches needed. It waits 1 s before it runs, talks for 0.5 s, and the hero
                // works for 0.5 s. Its goal is 6 units to the right.
                Levels.Set(o, "maxCount", 2);
                Levels.Set(o, "waitingToRunAnimation", new TimedAnimation { duration = 1000 });
                Levels.Set(o, "talkToHeroAnimation", new TimedAnimation { duration = 500 });
                o.workAnimation = new TimedAnimation { duration = 500 };
                var target = new AnchorReference("gotoTarget");
                Point(o, target, "gotoTarget", new Vector2(6, 0));
                Levels.Set(o, "gotoTarget", target);
            });
            int progress = 0;
            using (GameEventSystem.Context(this))
                GameEventSystem.Events.objectiveProgress.AddListener(o => progress++);
            // it runs off after its wait, its balloon up; a click stops it until the hero has talked to it
            Host.RunSeconds(1.2f);
            // At 1.2 s it has run off, past its 1 s wait, and its balloon is up.
            Assert.NotNull(Object.FindObjectOfType<ObjectiveBallon>());
            objective.OnClicked();
            Assert.True(Host.RunUntil(() => progress == 1, 600));
            Assert.Null(Object.FindObjectOfType<ObjectiveBallon>());
            Assert.Empty(ended);
            // back at its place it waits and runs again: left alone it gets away
            Assert.True(Host.RunUntil(() => ended.Count > 0, 900));
            // One catch counted, yet it fails as soon as one run gets away. The kid is hidden, and
            // progress stays at 1.
            Assert.Equal(new[] { (objective as BaseObjective, false) }, ended);
            Assert.False(kid.gameObject.activeSelf);
            Assert.Equal(1, progress);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AFriendLeftAloneLosesHeartAfterTheDelayTheHerosVisitCheersHerAndTheShiftsEndSucceeds()
        {
            // a deposit station of an earlier test left its listener, which fails on a friend with no order
            GameEventSystem.Events.customerStartedMoving.RemoveAllListeners();
            ConsoleFriendObjective other = null;
            var objective = Play<ConsoleFriendObjective>(null, o =>
            {
                Levels.Hero();
                var floor = new GameObject("Floor");
                floor.transform.position = new Vector3(0, -6, 0);
                floor.AddComponent<UnityEngine.AI.NavMeshSurface>().BuildNavMesh();
                // A friend prefab whose Character uses its own root as the balloon anchor.
                var friend = Host.CreatePrefab("Friend", typeof(Character), typeof(Customer));
                var body = friend.GetComponent<Character>();
                Levels.Set(body, "balloonAnchor", friend.transform);
                var model = Host.CreateChild(friend.transform, "Model");
                Levels.Set(body, "characterTransform", model.transform);
                body.characterAnimator = model.AddComponent<Animator>();
                // The second objective gets its own gauge, since Play gives one only to the
                // objective it returns.
                other = new GameObject("Other").AddComponent<ConsoleFriendObjective>();
                Levels.Set(other, "gauge", Gauge());
                other.progressEvents = new BaseObjective.ProgressEvent[0];
                foreach (var c in new[] { o, other })
                {
                    Levels.Set(c, "friendPrefab", friend.GetComponent<Customer>());
                    // The private field's value is a new default instance of the field's own type.
                    Levels.Set(c, "facialExpressionInfos", System.Activator.CreateInstance(typeof(ConsoleFriendObjective).GetField("facialExpressionInfos", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).FieldType));
                    // Each friend waits 0.5 s once at her place, then her heart empties over 2 s.
                    Levels.Set(c, "dropTimeDelay", 500);
                    Levels.Set(c, "dropTimeDuration", 2000);
                    // She comes in at -3, stands at -1 and leaves at -4; the hero works at +1.
                    Point(c, c.SpawnPlace, nameof(c.SpawnPlace), new Vector2(-3, 0));
                    Point(c, c.FriendPoint, nameof(c.FriendPoint), new Vector2(-1, 0));
                    Point(c, c.ExitPoint, nameof(c.ExitPoint), new Vector2(-4, 0));
                    Point(c, c.heroPoints, nameof(c.heroPoints), new Vector2(1, 0));
                }
            });
            int clicks = 0;
            using (GameEventSystem.Context(this))
                GameEventSystem.Events.objectiveClicked.AddListener(o => clicks++);
            // a full heart needs no visit
            objective.Clicked();
            Assert.Equal(0, clicks);
            // each friend walks to her place (about half a second), waits the delay, then empties in two seconds
            Host.RunSeconds(2);
            // At 2 s she has walked for about 0.5 s, waited 0.5 s and emptied for about 1 s, so
            // her heart is no longer full and the click counts.
            objective.Clicked();
            Assert.Equal(1, clicks);
            Host.RunSeconds(0.9f);
            Assert.Empty(ended);
            // The friend nobody visited empties between 2.9 s and 3.2 s, about 1 s + 2 s, and
            // fails.
            Host.RunSeconds(0.3f);
            Assert.Equal(new[] { (other as BaseObjective, false) }, ended);
            // the visited one, refilled by the hero's work, still stands at the end of the shift
            Host.RunSeconds(1.5f);
            // Here endOfShift settles the objective, not levelFinished, and the visited one
            // succeeds.
            GameEventSystem.Events.endOfShift.Invoke();
            Assert.Equal(new[] { (other as BaseObjective, false), (objective, true) }, ended);
            Assert.Empty(Host.Exceptions);
        }
    }
}
