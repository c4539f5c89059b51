using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Station jobs: the lift and its keypad.</summary>
    public class StationTests : GameTest
    {
        public override void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            LevelScheduler.StopCurrentLevel();
            base.Dispose();
        }

        /// <summary>A customer of the level, its body on a model that has its animator.</summary>
        internal static Customer Customer()
        {
            var go = new GameObject("Customer");
            var model = new GameObject("Model");
            model.transform.SetParent(go.transform);
            var body = go.AddComponent<Character>();
            body.characterAnimator = model.AddComponent<Animator>();
            body.voicePack = Host.CreateAsset<CharacterVoicePack>();
            Levels.Set(body, "characterTransform", model.transform);
            Levels.Set(body, "balloonAnchor", go.transform);
            var customer = go.AddComponent<Customer>();
            customer.materialControlers = new SimpleInstancedMaterialControl[0];
            return customer;
        }

        [Fact]
        public void TheKeypadTakesTheFloorItsButtonShowsAndBlinksRedAtAnother()
        {
            LiftStation lift = null;
            Keypad keypad = null;
            Customer customer = null;
            Levels.Start(scene: () =>
            {
                Levels.Hero();
                lift = new GameObject("Lift").AddComponent<LiftStation>();
                lift.parameters = Host.CreateAsset<StationParameters>(p => p.services = new Service[0]);
                lift.customerPoints = new AnchorReference("lift");
                lift.Settings = Host.CreateAsset<LiftSettings>(s => { s.KeypadErrorBlinkCount = 1; s.KeypadErrorBlinkDuration = 0.4f; s.KeypadAutoCloseDelay = 10; });
                lift.LiftWaitingStation = new GameObject("LiftWait").AddComponent<LiftWaitingStation>();
                keypad = new GameObject("Keypad").AddComponent<Keypad>();
                Levels.Set(keypad, "keypadAnimator", keypad.gameObject.AddComponent<Animator>());
                Levels.Set(keypad, "bg", keypad.gameObject.AddComponent<Image>());
                Levels.Set(keypad, "blocker", new GameObject("Blocker"));
                Levels.Set(lift, "keypad", keypad);
                customer = Customer();
            });
            // the customer in the lift asks for floor 3; the keypad's button 3 shows floor 0, button 4 floor 3
            Levels.Set(customer, "parameters", new CustomerParameters { FloorRequest = 3 });
            Levels.Set(lift.LiftWaitingStation, "occupant", customer);
            int clicks = 0;
            using (GameEventSystem.Context(this))
                GameEventSystem.Events.stationClicked.AddListener(s => clicks += s == lift ? 1 : 0);

            lift.OnClicked();
            keypad.OnFloorClick(3);
            Host.Run(5);
            Assert.Equal(0, clicks);
            Assert.NotEqual(Color.white, keypad.GetComponent<Image>().color);

            keypad.OnFloorClick(4);
            Assert.Equal(1, clicks);
            Assert.Equal(3, keypad.SelectedFloor);
            Assert.Empty(Host.Exceptions);

            // a lift gone with its scene is no longer a station customers are sent to
            Object.Destroy(lift.gameObject);
            Host.Step();
            var left = new System.Collections.Generic.List<Station>();
            Station.GetMatchingStations(lift.parameters, left);
            Assert.Empty(left);
        }
    }
}
