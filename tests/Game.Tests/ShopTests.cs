/*
 * Builds a level whose Bar location has one oven, sold in the shop as two upgrade levels priced 50
 * and 80 coins, and checks buying, saving and reapplying those purchases. The constructor makes
 * the two upgrade assets and counts upgradeBought and startOfShop events under this test's event
 * context. Play assembles the shop, pointer and SMC managers through Levels.Start, and NewOven can
 * rebuild the oven alone, as a fresh level's scene would. Dispose drops the listeners and stops
 * the level.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShopTests : GameTest
    {
        /// <summary>
        /// The oven's upgrade levels in order, with index 0 at 50 coins and index 1 at 80; the
        /// shop's UpgradeInfo and every oven share this one list.
        /// </summary>
        readonly List<ShopUpgrade> ovenLevels = new List<ShopUpgrade>();
        readonly List<string> bought = new List<string>();
        int shopsOpened;

        public ShopTests()
        {
            // Each level gets its own sprite, so a bought level can be checked by reference on the
            // oven's renderer.
            foreach (int price in new[] { 50, 80 })
                ovenLevels.Add(Host.CreateAsset<ShopUpgrade>(u => { u.price = price; u.inGameSprite = new Sprite(); }));
            using (GameEventSystem.Context(this))
            {
                GameEventSystem.Events.upgradeBought.AddListener(bought.Add);
                // shopsOpened counts startOfShop events; it stays 0 when the shop is skipped.
                GameEventSystem.Events.startOfShop.AddListener(() => shopsOpened++);
            }
        }

        public override void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            LevelScheduler.StopCurrentLevel();
            base.Dispose();
        }

        // The oven of the location "Bar", sold in the shop in two levels.
        void Play(System.Action scene = null)
        {
            // New UpgradeInfo and AllShopUpgrades assets are made on each call; LocationUpgradeId
            // "Bar" is what makes the oven appear in GetLocationShopItems("Bar").
            var oven = Host.CreateAsset<UpgradeInfo>(u => { u.name = u.Id = "Oven"; u.LocationUpgradeId = "Bar"; u.ShopUpgrades = ovenLevels; });
            var all = Host.CreateAsset<AllShopUpgrades>(a => a.Upgrades.Add(oven));
            // showShop asks for the shop to open before the shift; the scene callback builds the
            // managers, the oven and then any extra scene content.
            Levels.Start(b => b.showShop = true, () =>
            {
                Levels.Set(new GameObject("Pointer").AddComponent<TakeOffPointerManager>(), "myCamera", Levels.Camera);
                var smc = new GameObject("Smc").AddComponent<SmcManager>();
                Levels.Set(smc, "smcSettings", Host.CreateAsset<SmcSettings>(s => s.SmcTiers = new List<SmcTier>()));
                var shop = new GameObject("Shop").AddComponent<Shop>();
                Levels.Set(shop, "AllShopUpgrades", all);
                // The shop applies upgrades to this list of locations, here only the level's own
                // location.
                Levels.Set(shop, "applyLocationUpgrades", new List<Location> { Levels.Location });
                NewOven();
                // The caller's extra content is built last, after the oven, inside the same scene
                // build.
                scene?.Invoke();
            });
        }

        void NewOven()
        {
            var o = new GameObject("Oven", typeof(SpriteRenderer)).AddComponent<BuyableObject>();
            // The oven's own SpriteRenderer goes into its private field, because the tests read
            // the bought level's sprite and visibility from it.
            Levels.Set(o, "spriteRenderer", o.GetComponent<SpriteRenderer>());
            o.AvailableUpgrades = ovenLevels;
        }

        /// <summary>
        /// The oven is looked up by name on each use, so after DestroyImmediate and NewOven this
        /// finds the new oven.
        /// </summary>
        static BuyableObject Oven => GameObject.Find("Oven").GetComponent<BuyableObject>();

        [Fact]
        public void TheShopBeforeTheShiftUpgradesWhatIsBoughtAndSavesIt()
        {
            // 100 coins are enough for level 1 at 50, but the 50 left after buying it are not
            // enough for level 2 at 80.
            PlayerData.SaveInt("PlayerMoney", 100);
            Play();
            Assert.Equal(1, shopsOpened);
            // Before any purchase the oven is hidden, and the open shop blocks pointer input.
            Assert.False(Oven.GetComponent<SpriteRenderer>().enabled);
            Assert.True(PointerManager.Instance.IsBlockedBy(GlobalStructures.BlockLayers.Shop));

            var items = Shop.Instance.GetLocationShopItems("Bar");
            Assert.Equal("Oven", Assert.Single(items).Id);
            Assert.True(Shop.Instance.CanBuyItem(items[0].GetUpgrade().price));
            Shop.Instance.BuyItem(items[0]);
            Assert.Equal(new[] { "Oven" }, bought);
            // 100 - 50 = 50 coins, both in the shop and in the saved value, so the purchase is
            // saved at once.
            Assert.Equal(50, Shop.Instance.currentPlayerMoney);
            Assert.Equal(50, PlayerData.LoadInt("PlayerMoney"));
            Assert.Equal(1, Oven.CurrentUpgradeLevel);
            Assert.Same(ovenLevels[0].inGameSprite, Oven.GetComponent<SpriteRenderer>().sprite);
            Assert.True(Oven.GetComponent<SpriteRenderer>().enabled);

            // The next level costs 80, more than is left.
            Assert.Equal(1, Shop.Instance.GetLocationShopItems("Bar")[0].Level);
            // items[0] was taken before the purchase, yet its GetUpgrade now gives the 80-coin
            // level, which the 50 coins left cannot buy.
            Assert.False(Shop.Instance.CanBuyItem(items[0].GetUpgrade().price));

            bool done = false;
            using (GameEventSystem.Context(this))
                GameEventSystem.Events.shoppingFinished.AddListener(() => done = true);
            // Pressing Play raises shoppingFinished before the call returns and lifts the shop's
            // pointer block.
            Shop.Instance.OnShopPlayButtonPressed();
            Assert.True(done);
            Assert.False(PointerManager.Instance.IsBlockedBy(GlobalStructures.BlockLayers.Shop));
            Assert.Empty(Host.Exceptions);
        }
    
        [Fact]
        public void BoughtLevelsAddUpAndAreAppliedAgainOnTheNextLevel()
        {
            PlayerData.SaveInt("PlayerMoney", 200);
            // The second level also gets a price of 3 diamonds.
            ovenLevels[1].diamondPrice = 3;
            Play();
            Shop.Instance.BuyItem(Shop.Instance.GetLocationShopItems("Bar")[0]);
            // The second level is bought with its diamond price, which goes before its coin price.
            Shop.Instance.BuyItem(Shop.Instance.GetLocationShopItems("Bar")[0]);
            // Only level 1's coins are taken, 200 - 50 = 150; level 2 is paid with its 3 diamonds
            // instead of its 80 coins.
            Assert.Equal(150, Shop.Instance.currentPlayerMoney);
            Assert.Equal(3, ScoreSystem.GetDiamondsSpent());
            Assert.Equal(2, Oven.CurrentUpgradeLevel);
            Assert.True(Oven.FullyUpgraded());
            Assert.True(Shop.Instance.GetLocationShopItems("Bar")[0].IsMaxed());
            Assert.Same(ovenLevels[1].inGameSprite, Oven.GetComponent<SpriteRenderer>().sprite);

            // The next level's scene has the oven as built; its saved levels are applied to it.
            Object.DestroyImmediate(GameObject.Find("Oven"));
            Host.Build(NewOven);
            // The rebuilt oven has none of its saved levels yet and is not available for gameplay.
            Assert.False(Oven.IsAvailableForGameplay());
            // Reads the saved Bar purchases and puts the oven back at level 2 with that level's
            // sprite, shown.
            Shop.LoadAndApplyAllLocationPurchases();
            Assert.Equal(2, Oven.CurrentUpgradeLevel);
            Assert.Same(ovenLevels[1].inGameSprite, Oven.GetComponent<SpriteRenderer>().sprite);
            Assert.True(Oven.GetComponent<SpriteRenderer>().enabled);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ALevelWithoutAnIntroTimelineGetsItsBoughtLevelsAndVisibilitiesThenStartsItsShift()
        {
            // Saved before the level starts, so the level applies Oven at level 2 while loading,
            // with no shop purchase.
            PlayerData.SaveString("Bar_Purchases", "Oven;2");
            bool shift = false;
            using (GameEventSystem.Context(this))
                GameEventSystem.Events.startOfShift.AddListener(l => shift = true);
            GameObject sign = null;
            // The sign is visible from level 1 on, and the test expects it hidden in this level.
            Play(() => Levels.Set((sign = new GameObject("Sign")).AddComponent<LevelVisibility>(), "visibleFromLevel", 1));

            Assert.Equal(2, Oven.CurrentUpgradeLevel);
            Assert.Same(ovenLevels[1].inGameSprite, Oven.GetComponent<SpriteRenderer>().sprite);
            Assert.False(sign.activeSelf);
            // all is bought: the shop has nothing to show and the shift starts
            Assert.Equal(0, shopsOpened);
            // The shift started on its own, with no shop Play button pressed.
            Assert.True(shift);
            Assert.Empty(Host.Exceptions);
        }
    }
}
