/*
 * xUnit tests that build small Unity scenes by hand and drive the station jobs through clicks,
 * raised game events and stepped host time, then check object state, events and Host.Exceptions.
 * The static helpers assemble the pieces: a customer body, a lift with its keypad, a cabin with
 * its floor delays and clock, anchor points, timed animations and a luggage-carrying customer
 * spawner, with Levels.Set writing fields by name where the code does not assign them directly.
 * Listeners are added under GameEventSystem.Context(this), the same owner Dispose passes to
 * UnregisterFromAllEvents. Dispose also clears the static lift modifier and stops the level,
 * because both outlive a single test.
 */
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Station jobs: the lift and its keypad, the delivery, the luggage deposit.</summary>
    public class StationTests : GameTest
    {
        public override void Dispose()
        {
            // TravelDelayModifier is static and the ride test sets it to 0.5; putting it back to
            // zero keeps that value out of the other tests.
            LiftStation.TravelDelayModifier = 0;
            // Removes every listener registered under Context(this) in a test, so counters and
            // lists captured by closures stop receiving events.
            GameEventSystem.UnregisterFromAllEvents(this);
            // The level is stopped before base.Dispose runs.
            LevelScheduler.StopCurrentLevel();
            base.Dispose();
        }

        /// <summary>A customer of the level, its body on a model that has its animator.</summary>
        internal static Customer Customer()
        {
            // The root holds Character and Customer while a child "Model" holds the Animator;
            // characterTransform points at the child and balloonAnchor at the root.
            var go = new GameObject("Customer");
            var model = new GameObject("Model");
            model.transform.SetParent(go.transform);
            var body = go.AddComponent<Character>();
            body.characterAnimator = model.AddComponent<Animator>();
            body.voicePack = Host.CreateAsset<CharacterVoicePack>();
            // Levels.Set writes the named field on the object; it is used for the fields this code
            // does not set through a public member.
            Levels.Set(body, "characterTransform", model.transform);
            Levels.Set(body, "balloonAnchor", go.transform);
            var customer = go.AddComponent<Customer>();
            // An empty array rather than null.
            customer.materialControlers = new SimpleInstancedMaterialControl[0];
            return customer;
        }

        /// <summary>A level with the hero and a lift, its keypad and the customer waiting in it.</summary>
        static LiftStation Lift(out Keypad keypad, out Customer customer)
        {
            // These locals are filled inside the scene callback and read as soon as Levels.Start
            // returns, so that callback has already run by then.
            LiftStation lift = null;
            Keypad pad = null;
            Customer c = null;
            Levels.Start(scene: () =>
            {
                Levels.Hero();
                lift = new GameObject("Lift").AddComponent<LiftStation>();
                lift.parameters = Host.CreateAsset<StationParameters>(p => p.services = new Service[0]);
                lift.customerPoints = new AnchorReference("lift");
                // One error blink lasting 0.4, an auto-close delay of 10 and a 0.5 door-closing
                // delay.
                lift.Settings = Host.CreateAsset<LiftSettings>(s => { s.KeypadErrorBlinkCount = 1; s.KeypadErrorBlinkDuration = 0.4f; s.KeypadAutoCloseDelay = 10; s.DelayAtDoorClosing = 0.5f; });
                lift.LiftWaitingStation = new GameObject("LiftWait").AddComponent<LiftWaitingStation>();
                pad = new GameObject("Keypad").AddComponent<Keypad>();
                Levels.Set(pad, "keypadAnimator", pad.gameObject.AddComponent<Animator>());
                Levels.Set(pad, "bg", pad.gameObject.AddComponent<Image>());
                Levels.Set(pad, "blocker", new GameObject("Blocker"));
                Levels.Set(lift, "keypad", pad);
                c = Customer();
            });
            // Set after the scene exists: the customer asks for floor 3 and becomes the occupant
            // of the lift's waiting station, which is where the lift finds its rider.
            Levels.Set(c, "parameters", new CustomerParameters { FloorRequest = 3 });
            Levels.Set(lift.LiftWaitingStation, "occupant", c);
            keypad = pad;
            customer = c;
            return lift;
        }

        /// <summary>
        /// Clicking the lift opens its keypad. A wrong button raises no stationClicked and tints
        /// the keypad image. The asked-for button raises the event once. Destroying the lift takes
        /// it out of the matching stations, and a later lift's waiting station can then be clicked
        /// without touching the destroyed keypad.
        /// </summary>
        [Fact]
        public void TheKeypadTakesTheButtonAskedForBlinksRedAtAnotherAndGoesWithItsLiftAndLevel()
        {
            Keypad keypad;
            var lift = Lift(out keypad, out var customer);
            // the customer in the lift asks for button 3, which shows floor 0
            int clicks = 0;
            using (GameEventSystem.Context(this))
                GameEventSystem.Events.stationClicked.AddListener(s => clicks += s == lift ? 1 : 0);

            lift.OnClicked();
            keypad.OnFloorClick(4);
            // Gives the error blink five host steps to play before the colour is read.
            Host.Run(5);
            Assert.Equal(0, clicks);
            // The keypad image is no longer white after a wrong button.
            Assert.NotEqual(Color.white, keypad.GetComponent<Image>().color);

            keypad.OnFloorClick(3);
            Assert.Equal(1, clicks);
            Assert.Equal(0, keypad.SelectedFloor);
            Assert.Empty(Host.Exceptions);

            // a lift gone with its scene is no longer a station customers are sent to, nor its keypad one that clicks close
            Object.Destroy(lift.gameObject);
            Object.Destroy(keypad.gameObject);
            Host.Step();
            var left = new List<Station>();
            // GetMatchingStations fills the list with the stations whose parameters match; an
            // empty list means the destroyed lift no longer counts.
            Station.GetMatchingStations(lift.parameters, left);
            Assert.Empty(left);
            // the next level's idle lift, as the lobby's: a click there reaches no keypad of the last one
            Host.Build(() =>
            {
                var next = new GameObject("Lift").AddComponent<LiftStation>();
                next.customerPoints = new AnchorReference("lift");
                next.LiftWaitingStation = new GameObject("LiftWait").AddComponent<LiftWaitingStation>();
            });
            // LiftStation.Instance is now the freshly built lift, which has no keypad. No
            // assertion follows: the check is that this click completes without throwing.
            LiftStation.Instance.LiftWaitingStation.OnClicked();
        }

        /// <summary>The lift's cabin, its travel delays per floor, and its work clock.</summary>
        static void Cabin(LiftStation lift, params float[] travelDelays)
        {
            // Adds the Lift component, which carries the cabin's animator.
            lift.lift = lift.gameObject.AddComponent<Lift>();
            Levels.Set(lift.lift, "liftAnimator", lift.gameObject.AddComponent<Animator>());
            // One LiftFloorsData per delay passed in, each with FloorsTravelAmount 2 and MaxFloor
            // 3; for example, Cabin(lift, 2f, 9f, 9f, 9f) gives a first entry of 2 and three
            // entries of 9.
            Levels.Set(lift, "LiftFloorsDataValues", travelDelays.Select(d => new LiftStation.LiftFloorsData { TravelDelay = d, FloorsTravelAmount = 2, MaxFloor = 3 }).ToArray());
            Levels.Set(lift, "liftWorkClockIndicator", lift.gameObject.AddComponent<Image>());
            Levels.Set(lift, "liftWorkClockPointer", new GameObject("Pointer"));
            Levels.Set(lift, "timerCanvas", new GameObject("Timers", typeof(RectTransform)).GetComponent<RectTransform>());
            // The clock is made as a prefab with a filled image and its own pointer, then given to
            // the lift as the template for its work clock.
            var clock = Host.CreatePrefab("Clock", typeof(Image), typeof(WorkClock_Gameplay)).GetComponent<WorkClock_Gameplay>();
            Levels.Set(clock, "filledImage", clock.GetComponent<Image>());
            Levels.Set(clock, "clockPointer", Host.CreateChild(clock.transform, "Pointer"));
            Levels.Set(lift, "workClockPrefab", clock);
        }

        /// <summary>
        /// The floor is chosen before the modifier is set and before the customer arrives. The
        /// checks place the end of the ride between 1.4 s and 1.7 s of host time: a travel delay of
        /// 2 halved by the 0.5 modifier, plus the 0.5 door-closing delay, comes to 1.5, inside that
        /// window.
        /// </summary>
        [Fact]
        public void TheLiftRidesToTheChosenFloorForItsTravelDelayLessTheUpgradesShareBlockedMeanwhile()
        {
            var lift = Lift(out var keypad, out var customer);
            Cabin(lift, 2f, 9f, 9f, 9f);
            var model = customer.transform.Find("Model").gameObject;
            // Pointing characterRenderer at the model makes the rider's hiding visible as the
            // model becoming inactive.
            Levels.Set(customer.Character, "characterRenderer", model);
            lift.OnClicked();
            keypad.OnFloorClick(3);
            LiftStation.TravelDelayModifier = 0.5f;

            // The station is reserved for the customer before its arrival is reported.
            lift.ReserveStation(customer);
            lift.CustomerHasArrived(customer);
            Host.RunSeconds(0.6f);
            Assert.True(lift.isBlocked);
            // While riding, the customer's model is hidden.
            Assert.False(model.activeSelf);
            Host.RunSeconds(0.8f);
            Assert.True(lift.isBlocked);
            Host.RunSeconds(0.3f);
            Assert.False(lift.isBlocked);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TwoRidersInARowEachReachTheWaitingSpotChooseTheirFloorOnTheKeypadAndRide()
        {
            // the example's first level, its customers asking for a lift of the test's making: its waiting spot, its
            // second line and the queue that hands riders on from one to the other
            var ride = Host.CreateAsset<LiftTreatment>(t => t.customerWorkAnimation = Animation("Ride"));
            // The lift offers the single ride service, and textRequest is on, so the waiting
            // rider's balloon carries a text that the loop below reads as the floor number.
            var liftParameters = Host.CreateAsset<StationParameters>(p => { p.name = "Lift"; p.services = new Service[] { ride }; p.textRequest = true; });
            var waitParameters = Host.CreateAsset<StationParameters>(p => { p.name = "LiftWaiting"; p.beforeCustomerMoodDroppingDuration = 60000; });
            LiftStation lift = null;
            Keypad keypad = null;
            // The listener runs for every loaded level and acts only on one that has a
            // LevelCustomerList.
            using (GameEventSystem.Context(this))
                GameEventSystem.Events.levelLoaded.AddListener(l =>
                {
                    var list = Object.FindObjectOfType<LevelCustomerList>();
                    if (!list) return;
                    // Two customers, at times 1000 and 2000, each with one order for the ride at
                    // the lift.
                    list.customerList = new[] { 1000, 2000 }.Select(t => new CustomerParameters { time = t, orderList = new List<CustomerParameters.Order> { new CustomerParameters.Order(liftParameters, ride) } }).ToList();
                    // the second keypad in a row is a service chain, with its score and text
                    Levels.Set(GameParameters.Instance, "serviceChainComboScore", new[] { 0, 10 });
                    Levels.Set(GameParameters.Instance, "serviceChainComboText", new[] { "", "chain" });
                    // The chain feedback prefab gets a text and a score label and is handed to the
                    // VFXManager as its combo VFX prefab.
                    var chain = Host.CreatePrefab("Chain", typeof(Animator), typeof(TextWithScoreFeedbackUI)).GetComponent<TextWithScoreFeedbackUI>();
                    chain.feedbackText = Host.CreateChild(chain.transform, "Text", typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>();
                    chain.scoreText = Host.CreateChild(chain.transform, "Score", typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>();
                    Levels.Set(Object.FindObjectOfType<VFXManager>(), "serviceChainComboVFXPrefab", chain);
                    // The lift and its queue are built inside the freshly loaded level.
                    Host.Build(() =>
                    {
                        lift = new GameObject("Lift").AddComponent<LiftStation>();
                        lift.transform.position = new Vector3(-7, 8, 0);
                        lift.parameters = liftParameters;
                        // Two customer points on the lift, at screen offsets -0.5 and 0.5.
                        Point(lift, "customerPoints", new Vector2(-0.5f, 0));
                        lift.customerPoints.Add(lift, new AnchorPoint { ScreenOffset = new Vector2(0.5f, 0) }, "customerPoints");
                        lift.Settings = Host.CreateAsset<LiftSettings>(s => s.DelayAtDoorClosing = 0.5f);
                        Cabin(lift, 1f, 1f, 1f, 1f);
                        keypad = new GameObject("Keypad").AddComponent<Keypad>();
                        Levels.Set(keypad, "keypadAnimator", keypad.gameObject.AddComponent<Animator>());
                        Levels.Set(keypad, "bg", keypad.gameObject.AddComponent<Image>());
                        Levels.Set(keypad, "blocker", new GameObject("Blocker"));
                        Levels.Set(lift, "keypad", keypad);
                        lift.LiftWaitingStation = new GameObject("LiftWaiting").AddComponent<LiftWaitingStation>();
                        // The waiting station is the work node and the second-line station is the
                        // queue node of the WaitingQueue built below.
                        lift.LiftWaitingStation.QueueNodeType = QueueNodeType.WorkStation;
                        lift.SecondLineQueueStation = new GameObject("LiftQueue").AddComponent<QueueStation>();
                        lift.SecondLineQueueStation.QueueNodeType = QueueNodeType.QueueStation;
                        foreach (var s in new Station[] { lift.LiftWaitingStation, lift.SecondLineQueueStation })
                        {
                            // The queue station is placed at x -5 and the waiting station at x -6,
                            // both at y 7, beside the lift at (-7, 8).
                            s.transform.position = new Vector3(s is QueueStation ? -5 : -6, 7, 0);
                            s.parameters = waitParameters;
                            Point(s, "customerPoints", Vector2.zero);
                        }
                        // The WaitingQueue moves customers from its queue node, the second line,
                        // to its work node, the waiting spot, for the lift's parameters.
                        var queue = new GameObject("LiftLine").AddComponent<WaitingQueue>();
                        queue.QueueStationParametes = liftParameters;
                        queue.WorkNodes = new List<WaitingQueue.QueueNode> { new WaitingQueue.QueueNode { Station = lift.LiftWaitingStation } };
                        queue.QueueNodes = new List<WaitingQueue.QueueNode> { new WaitingQueue.QueueNode { Station = lift.SecondLineQueueStation } };
                    });
                });
            // rode records customers in the order their work finishes.
            var rode = new List<Customer>();
            using (GameEventSystem.Context(this))
                GameEventSystem.Events.customerFinishedWork.AddListener(rode.Add);
            // Registers the example game scenes and loads the first one, which fires levelLoaded
            // and so runs the setup above.
            Example.GameScenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);

            // the player clicks the lift and the floor on the waiting rider's balloon once the next one waits behind
            var served = new List<Customer>();
            // RunUntil keeps stepping the host and polls the predicate until it returns true or
            // the bound of 3000 is reached.
            Assert.True(Host.RunUntil(() =>
            {
                var rider = lift ? lift.LiftWaitingStation.GetOccupant() : null;
                var text = rider && rider.Character.HasBalloon() ? rider.Character.GetBalloon().GetComponentInChildren<TMPro.TextMeshProUGUI>() : null;
                // A rider is served once its balloon text is visible, it has not been served
                // before and the lift is free. The first rider also waits until someone stands in
                // the second line, so the two keypad uses come one right after the other.
                if (text && text.gameObject.activeSelf && !served.Contains(rider) && !lift.isBlocked && (served.Count > 0 || lift.SecondLineQueueStation.IsOccupied()))
                {
                    served.Add(rider);
                    lift.OnClicked();
                    // The balloon text is parsed as the button number, for example "3" presses
                    // button 3.
                    keypad.OnFloorClick(int.Parse(text.text));
                }
                return rode.Count == 2;
            }, 3000));
            // Both riders finished in the same order in which they were served.
            Assert.Equal(served, rode);
            AssertNoExceptionButTheAdEngines();
        }

        /// <summary>
        /// A timed animation with duration 500 and a clip built with the given name and 0.5.
        /// </summary>
        static TimedAnimation Animation(string name)
        {
            var a = new TimedAnimation { duration = 500 };
            a.SetClip(new AnimationClip(name, 0.5f));
            return a;
        }

        /// <summary>
        /// Creates an AnchorReference named after the field, stores it in that field by name, then
        /// adds one anchor point at the given screen offset.
        /// </summary>
        static void Point(MonoBehaviour owner, string field, Vector2 offset)
        {
            var reference = new AnchorReference(field);
            Levels.Set(owner, field, reference);
            reference.Add(owner, new AnchorPoint { ScreenOffset = offset }, field);
        }

        /// <summary>
        /// Setup runs with serviceDuration set to 60000. The delivery man walks in, the objective
        /// becomes clickable, one click completes the single delivery (parcel hidden, stock shown)
        /// and the man leaves. Running past the cancel delay must not cancel the finished delivery.
        /// </summary>
        [Fact]
        public void TheDeliveryManBringsHisParcelTheHeroTakesItAndStocksIt()
        {
            DeliveryObjective objective = null;
            GameObject stock = null;
            Levels.Start(b => b.serviceDuration = 60000, () =>
            {
                // Registers BalloonParameters under that resource path, carrying the objective
                // balloon prefab.
                Host.RegisterResource("Parameters/BalloonParameters", Host.CreateAsset<BalloonParameters>(p =>
                    p.objectiveBallonPrefab = Host.CreatePrefab("ObjectiveBalloon", typeof(RectTransform), typeof(Animator), typeof(ObjectiveBallon)).GetComponent<ObjectiveBallon>()));
                new GameObject("BalloonManager").AddComponent<BalloonManager>();
                var floor = new GameObject("Floor");
                floor.transform.position = new Vector3(0, -6, 0);
                // A floor at y -6 with a baked NavMesh gives the characters a surface to move on.
                floor.AddComponent<UnityEngine.AI.NavMeshSurface>().BuildNavMesh();
                Levels.Hero();
                var man = Host.CreatePrefab("DeliveryMan", typeof(Character), typeof(DeliveryMan));
                var model = Host.CreateChild(man.transform, "Model", typeof(Animator));
                Levels.Set(man.GetComponent<Character>(), "characterTransform", model.transform);
                man.GetComponent<Character>().characterAnimator = model.GetComponent<Animator>();
                Levels.Set(man.GetComponent<Character>(), "balloonAnchor", man.transform);
                stock = new GameObject("Stock");
                objective = new GameObject("Delivery").AddComponent<DeliveryObjective>();
                objective.progressEvents = new BaseObjective.ProgressEvent[0];
                objective.pointable = objective.gameObject.AddComponent<Pointable>();
                objective.workAnimation = Animation("Take");
                // The delivery man spawns at x -6 and hands over at 0, the stock sits at 3 and the
                // hero stands at (0, 1).
                Point(objective, "deliverySpawn", new Vector2(-6, 0));
                Point(objective, "deliveryPosition", new Vector2(0, 0));
                Point(objective, "stockPositions", new Vector2(3, 0));
                Point(objective, "heroPoints", new Vector2(0, 1));
                // One delivery completes the objective.
                Levels.Set(objective, "deliverAmountToComplete", 1);
                objective.appearances = new MultipleAppearanceParameters { Count = 1 };
                // A single appearance with no random time shift keeps the delivery's start time
                // fixed.
                Levels.Set(objective.appearances, "appearanceRandomTimeShift", 0);
                Levels.Set(objective, "deliveries", new[]
                {
                    new Delivery
                    {
                        // cancelDelay is 20000; the RunSeconds(20) below runs up to that point.
                        deliveryManPrefab = man.GetComponent<DeliveryMan>(), carriedObjectPrefab = Host.CreatePrefab("Parcel"), stockObject = stock, cancelDelay = 20000,
                        deliveryManExchangeAnimation = Animation("Give"), heroExchangeAnimation = Animation("Take"), stockAnimation = Animation("Stock"),
                    }
                });
            });
            bool? success = null;
            bool canceled = false;
            using (GameEventSystem.Context(this))
            {
                GameEventSystem.Events.objectiveEnded.AddListener(o => success = o.IsSuccessfull);
                GameEventSystem.Events.deliveryCanceled.AddListener(d => canceled = true);
            }

            // The objective's pointable is enabled once the delivery can be taken, which is when
            // the click is made.
            Assert.True(Host.RunUntil(() => objective.pointable.enabled, 1200));
            // The carried parcel is looked up by its instance name "Parcel 0".
            var parcel = GameObject.Find("Parcel 0");
            Assert.True(parcel.activeSelf);
            Assert.False(stock.activeSelf);
            objective.OnClicked();
            // objectiveEnded hands over the objective, whose IsSuccessfull is recorded.
            Assert.True(Host.RunUntil(() => success != null, 1200));
            Assert.True(success);
            Assert.True(stock.activeSelf);
            Assert.False(parcel.activeSelf);
            // After the exchange the delivery man leaves and is destroyed.
            Assert.True(Host.RunUntil(() => !Object.FindObjectOfType<DeliveryMan>(), 600));
            // the click came before the cancel delay: the served delivery is not canceled when it runs out
            Host.RunSeconds(20);
            Assert.False(canceled);
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>The level's customer spawner, its customers' bodies carrying luggage: the game's one luggage, a bag in
        /// the level and miniGameBag in the luggage mini-games.</summary>
        internal static CustomerSpawner Spawner(GameObject miniGameBag = null)
        {
            // A single luggage: its 3D prefab is "Bag" and its mini-game prefab is miniGameBag,
            // null when none is passed.
            GameParameters.Instance.luggages = new[] { Host.CreateAsset<Luggage>(l => { Levels.Set(l, "prefabIn3D", Host.CreatePrefab("Bag")); Levels.Set(l, "miniGamePrefab", miniGameBag); }) };
            // The traveller prefab has a Model child holding a Mesh and a Hand; the Hand is the
            // right hand, and hasLuggage is set so spawned customers carry luggage.
            var go = Host.CreatePrefab("Traveller", typeof(CustomerMood));
            var model = Host.CreateChild(go.transform, "Model");
            Host.CreateChild(model.transform, "Mesh");
            var body = go.AddComponent<Character>();
            body.characterAnimator = model.AddComponent<Animator>();
            body.voicePack = Host.CreateAsset<CharacterVoicePack>();
            body.rightHand = Host.CreateChild(model.transform, "Hand").transform;
            body.hasLuggage = true;
            Levels.Set(body, "characterTransform", model.transform);
            Levels.Set(body, "balloonAnchor", go.transform);
            var spawner = new GameObject("Spawner").AddComponent<CustomerSpawner>();
            // The spawner knows this one customer prefab, with no outfits.
            Levels.Set(spawner, "customers", new[] { new CustomerData { prefab = go, outfits = new CustomerOutfit[0] } });
            return spawner;
        }

        [Fact]
        public void ACustomersLuggageWaitsInTheDepositFromItsWorkToItsPickupStation()
        {
            CustomerSpawner spawner = null;
            Station desk = null, pickup = null;
            var serve = Host.CreateAsset<HeroService>();
            Levels.Start(scene: () =>
            {
                spawner = Spawner();
                // The first pass creates the desk, while desk is still null, and the second
                // creates the pickup station.
                foreach (var name in new[] { "Desk", "Pickup" })
                {
                    var s = new GameObject(name).AddComponent<Station>();
                    s.parameters = Host.CreateAsset<StationParameters>(p => p.services = new Service[0]);
                    if (desk) pickup = s; else desk = s;
                }
                var deposit = Host.CreatePrefab("Basket", typeof(Deposit)).GetComponent<Deposit>();
                // The serve service maps to the Basket deposit prefab.
                var list = Host.CreateAsset<ServiceDepositList>(l => Levels.Set(l, "serviceAndPrefabs", new[] { new ServiceDepositList.ServiceAndDespositPrefab { service = serve, prefab = deposit } }));
                var station = new GameObject("Deposit").AddComponent<DepositStation>();
                // The deposit, unspawn, respawn and pickup points sit at x 0, 1, 2 and 3.
                foreach (var (field, x) in new[] { ("depositPosition", 0), ("unspawnPosition", 1), ("respawnPosition", 2), ("pickupPosition", 3) })
                    Point(station, field, new Vector2(x, 0));
                Levels.Set(station, "gotoUnspawnTime", 0);
                // With gotoUnspawnTime at 0 the basket leaves at once; pickupAtStartOfWork hands
                // the bag back when work at the pickup station starts.
                Levels.Set(station, "pickupAtStartOfWork", true);
                // The bag is dropped at the desk, using the deposit list above.
                Levels.Set(station, "dropSettings", new[] { new DepositStation.StationSettings { station = desk, depositSettings = Host.CreateAsset<DespositSettings>(d => d.deposits = list) } });
                // The pickup is matched on the pickup station's parameters, with a moveDuration of
                // 500 that the one-second run below covers.
                Levels.Set(station, "pickupSettings", new[] { Host.CreateAsset<PickupSettings>(p => { p.station = pickup.parameters; p.moveDuration = 500; }) });
            });
            // The customer's orders are the desk first, then the pickup station.
            var customer = spawner.InstantiateCustomer<Customer>(null, new CustomerParameters { orderList = new List<CustomerParameters.Order>
            {
                new CustomerParameters.Order { station = desk.parameters, service = serve },
                new CustomerParameters.Order { station = pickup.parameters, service = serve },
            } });
            // the spawner gives the traveller its bag, in hand
            var bag = customer.Character.rightHand.GetChild(0);
            var events = GameEventSystem.Events;

            // Instead of walking the customer, the test sets its station and raises the work
            // events itself.
            customer.currentStation = desk;
            events.customerStartedWork.Invoke(new CustomerAndAnimation { customer = customer });
            var basket = Object.FindObjectOfType<Deposit>();
            // Starting work at the desk spawns the basket and moves the bag from the hand into it.
            Assert.Equal(basket.transform, bag.parent);
            var dropped = basket.transform.position;
            events.customerFinishedWork.Invoke(customer);
            // When the desk work ends the basket is hidden.
            Assert.False(basket.gameObject.activeSelf);

            // on the way to its next station the basket comes back to the pickup point, where its work hands the bag back
            Levels.Set(customer, "currentOrderIndex", 1);
            events.customerStartedMoving.Invoke(customer);
            Host.RunSeconds(1);
            Assert.True(basket.gameObject.activeSelf);
            // The basket reappears away from where the bag was dropped.
            Assert.NotEqual(dropped, basket.transform.position);
            customer.currentStation = pickup;
            events.customerStartedWork.Invoke(new CustomerAndAnimation { customer = customer });
            // One step lets the basket's destruction take effect; Unity's bool conversion on the
            // destroyed object then gives false.
            Host.Step();
            Assert.Equal(customer.Character.rightHand, bag.parent);
            Assert.False(basket);

            // the hero serves the next traveller, whose work starts before the hero's drop is due: one basket, not two
            var next = spawner.InstantiateCustomer<Customer>(null, new CustomerParameters { orderList = new List<CustomerParameters.Order>
            {
                new CustomerParameters.Order { station = desk.parameters, service = serve },
            } });
            next.currentStation = desk;
            // The hero's interaction is raised before the customer's work starts.
            events.heroStartedCustomerInteraction.Invoke(next);
            events.customerStartedWork.Invoke(new CustomerAndAnimation { customer = next });
            Host.RunSeconds(1.5f);
            // Exactly one Deposit exists after both triggers have had time to act.
            Assert.Single(Object.FindObjectsOfType<Deposit>());
            Assert.Empty(Host.Exceptions);
        }
    }
}
