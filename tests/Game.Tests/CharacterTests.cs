/*
 * Tests of hero and customer Character behaviour on a simulated Unity host. Each test starts a
 * level or loads the game's scenes, advances frames through Host and checks animation weights,
 * props, companion lists, mood state or queued hero states. Customer bodies are built as prefabs
 * by Body. Each gets a Customer component and goes through LinkParameters before SetParameters.
 * Listeners are added under GameEventSystem.Context(this), so Dispose can drop them all before the
 * level is stopped.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules the hero's and the customers' bodies and queues rest on.</summary>
    public class CharacterTests : GameTest
    {
        /// <summary>
        /// Listeners go first so no callback from this test runs while the level stops, and the
        /// level is stopped before the base class tears the host down.
        /// </summary>
        public override void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            LevelScheduler.StopCurrentLevel();
            base.Dispose();
        }

        [Fact]
        public void ACinematicClipForcedToALengthPlaysThatLongThenLoopsWithItsPause()
        {
            // Starting with Levels.Hero gives a running level whose Hero.Instance carries the
            // Character under test.
            Levels.Start(null, Levels.Hero);
            var body = Hero.Instance.Character;
            AnimationClip wave = new AnimationClip("wave", 1f), bow = new AnimationClip("bow", 1f);
            // ForceClipLength is in milliseconds: wave is cut to 0.5 s, bow plays twice with 0.5 s between
            body.ChangeCinematicAnimation(new List<AnimationClip> { wave, bow }, new List<CineAnimClipInfo>
            {
                new CineAnimClipInfo { ForceClipLength = 500, BlendLength = 0 },
                new CineAnimClipInfo { ForceClipLength = 500, loopCount = 2, BlendLength = 0 },
            });
            // The times add up: at 0.3 s wave is inside its forced 0.5 s. At 0.7 s wave has ended
            // and bow has full weight. At 1.9 s bow is in its pause with weight 0, and at 2.3 s
            // its second loop has full weight again.
            Host.RunSeconds(0.3f);
            // The clips' states and weights are read from the SimpleAnimation on the animator's
            // object.
            var anim = body.characterAnimator.GetComponent<SimpleAnimation>();
            Assert.True(anim.GetState("wave").weight > 0);
            Host.RunSeconds(0.4f);
            Assert.Equal(0f, anim.GetState("wave").weight);
            Assert.Equal(1f, anim.GetState("bow").weight);
            Host.RunSeconds(1.2f);
            Assert.Equal(0f, anim.GetState("bow").weight);
            Host.RunSeconds(0.4f);
            Assert.Equal(1f, anim.GetState("bow").weight);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void APropPutAwayAndTakenOutAgainInTheSameFrameStaysInTheHand()
        {
            Levels.Start(null, Levels.Hero);
            var body = Hero.Instance.Character;
            var phone = new AnimationPropsSettings { propPrefab = Host.CreatePrefab("Phone") };
            // Add, release and add again all happen before any frame runs, so the release must not
            // undo the second add.
            body.AddPropInternal(phone);
            body.ReleaseProp(phone, Vector3.zero);
            body.AddPropInternal(phone);
            // Only after one Step can anything deferred from the release run, and the prop must
            // still be found active under the body.
            Host.Step();
            var prop = body.GetComponentInChildren<AnimationProp>();
            Assert.True(prop && prop.gameObject.activeInHierarchy);
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>A customer's body (its model, whose first child renders, with the animator) as a prefab.</summary>
        static GameObject Body(string name)
        {
            // CustomerMood comes with the prefab. The Model child carries the Animator and has a
            // Mesh child. characterTransform is written by field name through Levels.Set.
            var go = Host.CreatePrefab(name, typeof(CustomerMood));
            var model = Host.CreateChild(go.transform, "Model");
            Host.CreateChild(model.transform, "Mesh");
            var body = go.AddComponent<Character>();
            body.characterAnimator = model.AddComponent<Animator>();
            Levels.Set(body, "characterTransform", model.transform);
            return go;
        }

        [Fact]
        public void ACustomerComingWithCompanionsNeverBringsTwoOfAKindInARow()
        {
            Levels.Start();
            // Two differently named kinds give the companion picker a choice between them.
            var kinds = new List<Customer> { Body("Tall").AddComponent<Customer>(), Body("Short").AddComponent<Customer>() };
            // Seeding Unity's Random with 3 makes the companion picks repeat across runs.
            Random.InitState(3);
            var customer = Object.Instantiate(Body("Guest")).AddComponent<Customer>();
            customer.Character.fakeCustomerPrefab = kinds;
            customer.LinkParameters();
            // MC with MCount 6 asks for six companions. With two kinds and no two alike in a row,
            // their names must alternate, such as Tall, Short, Tall, Short, Tall, Short.
            customer.SetParameters(new CustomerParameters { MC = true, MCount = 6, initialMood = 2, maxMood = 3, orderList = new List<CustomerParameters.Order>() });

            var companions = customer.Character.fakeCustomersList;
            Assert.Equal(6, companions.Count);
            Assert.All(companions, c => Assert.True(c.IsDummy));
            for (int i = 1; i < companions.Count; i++)
                Assert.NotEqual(companions[i - 1].name, companions[i].name);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ASpawnerWithOneKindOfCustomerSpawnsItAgainAndAgain()
        {
            CustomerSpawner spawner = null;
            // The spawner is made inside the scene callback so it is part of the level's scene.
            Levels.Start(scene: () => spawner = StationTests.Spawner());
            var first = spawner.InstantiateCustomer<Customer>(null, new CustomerParameters { orderList = new List<CustomerParameters.Order>() });
            var second = spawner.InstantiateCustomer<Customer>(null, new CustomerParameters { orderList = new List<CustomerParameters.Order>() });
            // Two calls with only one kind must still give two distinct customers.
            Assert.NotEqual(first, second);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ACustomerWhoseVisitEndedGoldenStartsTheNextWithItsOwnMood()
        {
            Levels.Start();
            var customer = Object.Instantiate(Body("Regular")).AddComponent<Customer>();
            customer.LinkParameters();
            var visit = new CustomerParameters { initialMood = 2, maxMood = 3, orderList = new List<CustomerParameters.Order>() };
            customer.SetParameters(visit);
            // From initialMood 2 with maxMood 3, adding 3 at a station reaches the golden state.
            customer.mood.IncreaseMood(CustomerMood.MoodSource.Station, 3);
            Assert.True(customer.mood.IsGolden());
            // a persistent customer's visit ends so; its next order sets the mood anew
            customer.mood.Reset();
            // Setting the same visit again must start from initialMood 2 in the Frozen state,
            // without the golden state carried over.
            customer.SetParameters(visit);
            Assert.Equal(CustomerMood.State.Frozen, customer.mood.GetState());
            Assert.Equal(2, customer.mood.GetTotalHearts());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ATravellerAfterAGroupComesFromHisOwnBodyWithHisBag()
        {
            CustomerSpawner spawner = null;
            Levels.Start(scene: () =>
            {
                spawner = StationTests.Spawner();
                // The group has its own prefab, whose companions can only come from the single
                // Friend kind.
                spawner.MultipleCustomerPrefab = Body("Group");
                spawner.MultipleCustomerPrefab.GetComponent<Character>().fakeCustomerPrefab = new List<Customer> { Body("Friend").AddComponent<Customer>() };
            });
            var group = spawner.InstantiateCustomer<Customer>(null, new CustomerParameters { MC = true, MCount = 1, orderList = new List<CustomerParameters.Order>() });
            // The next customer, spawned without MC, is expected to carry luggage.
            var traveller = spawner.InstantiateCustomer<Customer>(null, new CustomerParameters { orderList = new List<CustomerParameters.Order>() });
            Assert.Single(group.Character.fakeCustomersList);
            Assert.True(traveller.Character.hasLuggage);
            Assert.NotNull(traveller.Luggage);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ADoubleClickOnAStationQueuesTheHerosWorkThereOnce()
        {
            int works = 0;
            // Listeners added inside this context belong to this test and are removed in Dispose.
            using (GameEventSystem.Context(this))
                GameEventSystem.Events.workStarting.AddListener(b => works++);
            Example.GameScenes.Register();
            SceneManager.LoadScene(0);
            Station desk = null;
            // The wait, bounded by 3000, ends on a station whose occupant requires the hero.
            Assert.True(Host.RunUntil(() => (desk = Object.FindObjectOfType<Station>()) && desk.IsOccupied() && desk.GetOccupant().RequiresHero(), 3000));
            // Both clicks land on the desk's screen position as seen through the main camera.
            var click = PlaneProj.GetMainCamera().WorldToScreenPoint(desk.transform.position);
            Host.ClickAt(click);
            Host.Step();
            Host.ClickAt(click);
            Host.Step();
            // the second click queues the walk there again, but not the work behind the first walk
            Assert.Equal(3, Hero.Instance.StateQueueCount());
            Assert.True(Host.RunUntil(() => Hero.Instance.StateQueueCount() == 0, 600));
            Host.RunSeconds(1);
            // After the queue drains and one more second passes, the work-start event must have
            // fired exactly once.
            Assert.Equal(1, works);
            AssertNoExceptionButTheAdEngines();
        }

        [Fact]
        public void AnItemOnTheHerosTrayIsDeletedByADoubleTapOrInABarByAHeldPress()
        {
            // A CoctailController object named Bar is in the scene, but IsBar stays off until the
            // held-press part.
            Levels.Start(null, () => new GameObject("Bar").AddComponent<CoctailController>());
            var item = new GameObject("Item").AddComponent<TrayItem>();
            int deletes = 0;
            using (GameEventSystem.Context(this))
                GameEventSystem.Events.removeTrayItemClick.AddListener(i => deletes++);
            Host.RunSeconds(1);
            item.OnClick();
            // Two taps 0.3 s apart form a double tap, which gives the single expected delete.
            Host.RunSeconds(0.3f);
            item.OnClick();
            Host.Step();
            // a third quick tap starts a new pair; taps 0.5 s apart are no pair; a blocked item takes none
            item.OnClick();
            Host.RunSeconds(0.5f);
            item.OnClick();
            item.Block = true;
            Host.Step();
            item.OnClick();
            Assert.Equal(1, deletes);
            item.Block = false;

            // A held press while IsBar is off deletes nothing, even after 3 s.
            item.OnPointerDown(null);
            Host.RunSeconds(3);
            Assert.Equal(1, deletes);
            // With IsBar on, the press still held must delete more than once before it is
            // released.
            LevelScheduler.Instance.IsBar = true;
            Host.RunSeconds(2.5f);
            item.OnPointerUp(null);
            Host.Step();
            int held = deletes;
            Assert.True(held > 1);
            // After the release, the count must not grow.
            Host.RunSeconds(3);
            Assert.Equal(held, deletes);
            Assert.Empty(Host.Exceptions);
        }
    }
}
