using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class InventoryTests : GameTest
    {
        readonly Product coffee, tea;
        readonly List<Product> overflows = new List<Product>();
        readonly List<Inventory.Slot> consumed = new List<Inventory.Slot>();
        Inventory inventory;

        public InventoryTests()
        {
            coffee = Host.CreateAsset<Product>(p => p.name = "Coffee");
            tea = Host.CreateAsset<Product>(p => p.name = "Tea");
        }

        void Play(int traySize)
        {
            Levels.Start(b => b.traySize = traySize, Levels.Hero);
            // The tray's overflow hint was shown in an earlier level.
            PlayerData.SaveInt("firstInventoryOverflow", 1);
            inventory = Hero.Instance.Inventory;
            using (GameEventSystem.Context(this))
            {
                GameEventSystem.Events.inventoryFull.AddListener(overflows.Add);
                GameEventSystem.Events.productComsumed.AddListener(consumed.Add);
            }
        }

        public override void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            base.Dispose();
        }

        Product[] Held()
        {
            var held = new Product[inventory.GetSize()];
            for (int i = 0; i < held.Length; i++)
                held[i] = inventory.GetSlotAt(i).product;
            return held;
        }

        [Fact]
        public void LootFillsTheHerosTrayInOrderUntilItIsFull()
        {
            Play(3);
            Assert.Equal(3, inventory.GetSize());

            // A reserved slot waits for its own product; the others fill in order.
            Assert.NotNull(inventory.ReserveSlot(new Inventory.ProductReservation(tea)));
            new LootObject(coffee).Execute();
            Assert.True(inventory.Contains(tea));
            Assert.False(inventory.ContainsProduct(new List<Product> { tea }));
            new LootObject(tea).Execute();
            new LootObject(coffee).Execute();
            Assert.Equal(new[] { tea, coffee, coffee }, Held());
            Assert.True(inventory.IsFull());
            Assert.Empty(overflows);

            new LootObject(tea).Execute();
            Assert.Equal(new[] { tea }, overflows);
            Assert.Equal(3, inventory.CountFilledSlot());

            // Consuming names the first full slot with the product; once emptied, it moves to the back.
            GameEventSystem.Events.inventoryProductConsumed.Invoke(coffee);
            Assert.Same(inventory.GetSlotAt(1), consumed[0]);
            consumed[0].Empty();
            Assert.Equal(new[] { tea, coffee, null }, Held());
            Assert.False(inventory.IsFull());
            Assert.Empty(Host.Exceptions);
        }
    
        [Fact]
        public void AMistakeDropsEveryPendingReservationButKeepsWhatIsHeld()
        {
            Play(4);
            inventory.ReserveSlot(new Inventory.ProductReservation(tea));
            inventory.ReserveSlot(new Inventory.ProductReservation(coffee));
            new LootObject(coffee).Execute();
            inventory.ReserveSlot(new Inventory.ProductReservation(tea));
            inventory.ReserveSlot(new Inventory.ProductReservation(tea));
            Assert.Equal(3, inventory.NumberOfReservations());

            GameEventSystem.Events.heroMistake.Invoke(null);
            Assert.Equal(0, inventory.NumberOfReservations());
            Assert.Equal(new[] { coffee, null, null, null }, Held());
            Assert.Empty(Host.Exceptions);
        }
    }
}
