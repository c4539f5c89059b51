/*
 * Runs the between-level upgrade shop: when the openShop event fires, InitShop loads the saved
 * money, gathers the scene's purchasable upgradables and builds copies of the UpgradeInfo entries
 * for the chosen location, then either starts shopping or finishes at once when nothing can be
 * bought. Purchases are stored in PlayerData as "id;level" entries joined by commas, with one key
 * per location and a shared "AllLevels" key that every load merges in. BuyItem and
 * BuyUpgradeFromShopButton record and charge a purchase, and LoadAndApplyLocationPurchases replays
 * saved levels onto the scene objects. The static Instance, the money property and the static list
 * of just-upgraded identifiers are shared by all of these paths.
 */
using DG.Tweening;
using ELRENOR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class Shop : ELRENORMono {

    #region VariableDeclaration
    /// <summary>
    /// Location id for upgrades that apply everywhere; LoadLocationPurchases reads
    /// "AllLevels_Purchases" on every call besides the requested location, and InitShop keeps
    /// entries with this id whatever the location.
    /// </summary>
    public const string AllLocationUpgradeKey = "AllLevels";
    public const string TutorialPassedKey = "AllLevels";
    /// <summary>
    /// Assigned in Awake; LoadAndApplyAllLocationPurchases dereferences it without a check, so
    /// Awake must have run first, while the cheat methods test it before use.
    /// </summary>
    public static Shop Instance;
    public static UpgradeInfo JustUnlockedUpgradeForBuyable;

    [SerializeField]
    protected SFX buttonClickSFX = null;

    [SerializeField]
    protected AllShopUpgrades AllShopUpgrades;

    [Header("SFX")]
    [SerializeField]
    protected

    UnityEngine.Audio.AudioMixerGroup audioMixerGroup = null;

    [SerializeField]
    private Transform upgradablesParent;

    [SerializeField]
    private TextMeshProUGUI textLevelNumber;

    [SerializeField]
    private TextMeshProUGUI textMoneyNumber;

    /// <summary>
    /// Locations whose saved purchases LoadAndApplyAllLocationPurchases replays, looked up by each
    /// Location's name.
    /// </summary>
    [SerializeField]
    private List<Location> applyLocationUpgrades;

    /// <summary>
    /// When set, the next InitShop moves the free upgrade entry forward and then clears this flag,
    /// so it affects one shop opening only.
    /// </summary>
    internal bool ShiftFreeUpgrade;

    internal bool ShowingMapTutorial;

    public ShopButton upgradePriceTagPrefab;

    private Canvas canvasMain;

    private int _currentPlayerMoney;
    /// <summary>
    /// Setting the money has side effects: the label is updated, the value is saved under
    /// "PlayerMoney" and every shop button re-checks affordability. InitShop writes the backing
    /// field directly, so loading neither re-saves nor refreshes.
    /// </summary>
    public int currentPlayerMoney {
        get {
            return _currentPlayerMoney;
        }
        protected set {
            _currentPlayerMoney = value;

            if (this.textMoneyNumber != null) {
                textMoneyNumber.text = _currentPlayerMoney.ToString();
            }

            PlayerData.SaveInt("PlayerMoney", _currentPlayerMoney);
            RefreshShopButtons();
        }
    }

    protected internal List<ShopButton> shopButtons = new List<ShopButton>();
    /// <summary>
    /// Scene upgradables that are valid and not fully upgraded, filled by
    /// FindPurchasableUpgradables; shopUpgrades holds per-call copies of the asset entries that
    /// passed InitShop's location filter.
    /// </summary>
    protected List<IUpgradable> upgradables = new List<IUpgradable>();
    private List<UpgradeInfo> shopUpgrades = new List<UpgradeInfo>();

    /// <summary>
    /// One saved entry: an identifier plus the upgrade level reached. Serialize gives "id;level"
    /// and lists of entries are joined with ','; an identifier containing either separator would
    /// not round-trip.
    /// </summary>
    protected struct Purchase {
        public string upgradable_Identifier;
        public int upgradable_CurrentUpgradeLevel;

        public const char upgradableSeparator = ';';
        public const char PurchaseSeparator = ',';

        public Purchase(IUpgradable upgradable) {
            this.upgradable_Identifier = upgradable.GetIdentifier();
            this.upgradable_CurrentUpgradeLevel = upgradable.CurrentUpgradeLevel;
        }

        /// <summary>
        /// Parses "id;level": an entry without ';' throws IndexOutOfRangeException and a
        /// non-integer level throws FormatException, so one bad saved entry stops the whole load.
        /// </summary>
        public Purchase(string serializedPurchase) {
            string[] purchaseNums = serializedPurchase.Split(upgradableSeparator);
            upgradable_Identifier = purchaseNums[0];
            upgradable_CurrentUpgradeLevel = int.Parse(purchaseNums[1]);
        }

        public Purchase(string id, int level) {
            this.upgradable_Identifier = id;
            this.upgradable_CurrentUpgradeLevel = level;
        }

        public string Serialize() {
            return upgradable_Identifier + upgradableSeparator + upgradable_CurrentUpgradeLevel;
        }
    }
    #endregion

    #region BASIC_FUNCTIONS

    protected void Awake() {
        Instance = this;

        DontDestroyOnLoad(this);

        // The shop opens through this event; registering with this object as owner lets OnDisable
        // remove the listener through UnregisterFromAllEvents.
        GameEventSystem.Events.openShop.AddListener(() => InitShop(), this);

        //Get the CanvasMainReference
        GameObject canvasMainObject = GameObject.FindGameObjectWithTag("MainCanvas");
        if (canvasMainObject != null) {
            canvasMain = canvasMainObject.GetComponent<Canvas>();
        }
    }

    private void OnDisable() {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    /// <summary>
    /// Fills upgradables and shopUpgrades, which the UI and purchase methods read. The Shop pointer
    /// block set here is released in ShoppingFinished.
    /// </summary>
    public void InitShop(string locationId = "") {
        PointerManager.Instance.SetBlockTo(GlobalStructures.BlockLayers.Shop, true);

        _currentPlayerMoney = PlayerData.LoadInt("PlayerMoney");

        FindPurchasableUpgradables();

        shopUpgrades.Clear();

        foreach (var upgr in this.AllShopUpgrades.Upgrades) {

            int freeUpgradeLevel = -1;
            // Free upgrades are listed only once IsReached reports true.
            if (upgr.FreeUpgrade && !upgr.IsReached())
                continue;

            // locationId picks the filter: "Reward" keeps only entries some SMC tier offers; any
            // other non-empty id keeps that location plus AllLevels entries; an empty id uses the
            // current level's location shopUpgradeId. For example, with current id "X", an entry
            // for "Y" is skipped while an "AllLevels" entry passes.
            if (locationId == "Reward") {
                if (!this.IsInRewards(upgr)) {
                    continue;
                }
            }
            else if (locationId != string.Empty) {
                if (upgr.LocationUpgradeId != locationId && upgr.LocationUpgradeId != AllLocationUpgradeKey)
                    continue;
            }
            else if (upgr.LocationUpgradeId != (Singleton<LevelScheduler>.Instance.CurrentLevel.location).shopUpgradeId && upgr.LocationUpgradeId != AllLocationUpgradeKey) {
                continue;
            }

            // Fresh UpgradeInfo instances are made on each call, so later edits such as
            // GetLocationShopItems setting Level change these copies, not the assets in
            // AllShopUpgrades. FreeUpgradeLevel starts at -1 here.
            UpgradeInfo upgradeInfo = ScriptableObject.CreateInstance<UpgradeInfo>();
            upgradeInfo.Id = upgr.Id;
            upgradeInfo.Level = upgr.Level;
            upgradeInfo.LocationUpgradeId = upgr.LocationUpgradeId;
            upgradeInfo.ShopUpgrades = upgr.ShopUpgrades;
            upgradeInfo.FreeUpgrade = upgr.FreeUpgrade;
            upgradeInfo.FreeUpgradeLevel = freeUpgradeLevel;
            upgradeInfo.TutorialUpgrade = upgr.TutorialUpgrade;
            upgradeInfo.IsUnlocked = upgr.Unlocked();
            upgradeInfo.UnlockAfterBalancings = upgr.UnlockAfterBalancings;
            this.shopUpgrades.Add(upgradeInfo);
        }


        if (ShiftFreeUpgrade) {
            ShiftFreeUpgradeToFirst();
            ShiftFreeUpgrade = false;
        }

        // With nothing left to buy in the scene the shop closes at once, which also releases the
        // pointer block and raises shoppingFinished.
        if (this.upgradables.Any())
            GameEventSystem.Events.startOfShop.Invoke();
        else {
            ShoppingFinished();
        }

    }

    /// <summary>
    /// Picks the last entry whose FreeUpgradeLevel is above zero. With two or more entries it moves
    /// that entry to index 1, the second slot; with a single entry it appends the same object again
    /// and sets its FreeUpgradeLevel to -1, which both slots then show because they share one
    /// object.
    /// </summary>
    private void ShiftFreeUpgradeToFirst() {

        UpgradeInfo freeUpgrade = null;

        foreach (var upgInfo in shopUpgrades) {
            if (upgInfo.FreeUpgradeLevel > 0) {
                freeUpgrade = upgInfo;
            }
        }

        if (freeUpgrade != null) {

            if (shopUpgrades.Count > 1) {
                shopUpgrades.Remove(freeUpgrade);
                shopUpgrades.Insert(1, freeUpgrade);
            }
            else if (shopUpgrades.Count > 0) {
                shopUpgrades.Add(shopUpgrades[0]);
                shopUpgrades[0].FreeUpgradeLevel = -1;
            }
        }
    }

    /// <summary>
    /// Looks up the copy whose Id equals the upgradable's shop id. If that copy carries the
    /// just-upgraded flag, the flag moves to the upgradable and is cleared on the copy, so a second
    /// call for the same item changes nothing. The result is false on every path.
    /// </summary>
    public bool IsJustUpgraded(IUpgradable upgradable) {

        var matchingUpgradeInfo = shopUpgrades.Find(o => o.Id == upgradable.GetShopId());

        if (matchingUpgradeInfo == null)
            return false;

        if (matchingUpgradeInfo.IsJustUpgraded()) {
            upgradable.SetJustUpgraded(true);
            matchingUpgradeInfo.SetJustUpgraded(false);
        }

        return false;
    }

    /// <summary>
    /// Scans the asset entries, not the copies, for the highest levelNumber among non-null
    /// UnlockAfterBalancings. The strict comparison keeps the first entry on ties, levels at or
    /// below 0 are never chosen, and with none found the result is null. Example: entries unlocking
    /// after levels 3 and 7 give the second one.
    /// </summary>
    public UpgradeInfo GetMostRecentlyUnlockedItem() {

        int refLev = 0;
        UpgradeInfo retUpgr = null;
        foreach (var upgr in this.AllShopUpgrades.Upgrades) {

            foreach (var item in upgr.UnlockAfterBalancings) {
                if (item != null) {
                    if (item.levelNumber > refLev) {
                        refLev = item.levelNumber;
                        retUpgr = upgr;
                    }
                }
            }

        }

        return retUpgr;
    }

    #endregion

    #region SHOP_FUNCTIONALITY
    /// <summary>
    /// Uses the in-memory money; an equal amount counts as affordable.
    /// </summary>
    public bool CanBuyItem(float price) {
        return currentPlayerMoney >= price;
    }

    public bool CanBuyForDiamonds(float price) {
        int diamondInBank = ScoreSystem.GetAvailableDiamonds();
        return diamondInBank >= price;
    }

    /// <summary>
    /// Records the next level (Level + 1) as a purchase placed ahead of the stored ones, saves them
    /// back for the item's location and raises the purchase events before charging. Level itself is
    /// not changed, so ShopUpgrades[Level] is the tier being paid for.
    /// </summary>
    public void BuyItem(UpgradeInfo shopUpgrade) {

        Purchase purchase = new Purchase(shopUpgrade.Id, shopUpgrade.Level + 1);
        shopUpgrade.SetJustUpgraded(true);

        List<Purchase> purchases = new List<Purchase>(){purchase};
        // Static and shared with LoadAndApplyLocationPurchases, which marks every upgradable whose
        // identifier appears here as just upgraded.
        justUpgradedIndentyfiers.Add(purchase.upgradable_Identifier);

        // LoadLocationPurchases also merges in the AllLevels entries, so those are written into
        // this location's key as well.
        purchases.AddRange(LoadLocationPurchases(shopUpgrade.LocationUpgradeId));

        SaveLocationPurchases(shopUpgrade.LocationUpgradeId, purchases);

        GameEventSystem.Events.upgradeBought.Invoke(shopUpgrade.Id);

         


        GameEventSystem.Events.upgradePurchasedForLocation.Invoke(shopUpgrade.LocationUpgradeId);

        // Free levels cost nothing. Otherwise a positive diamondPrice charges only diamonds, and
        // money is charged only when diamondPrice is 0 or less; that subtraction goes through the
        // property, which saves and refreshes the buttons.
        if (!shopUpgrade.IsCurrentLevelFreeUpgrade()) {
            if (shopUpgrade.ShopUpgrades[shopUpgrade.Level].diamondPrice > 0) {
                ScoreSystem.SpendDiamonds(shopUpgrade.ShopUpgrades[shopUpgrade.Level].diamondPrice);
            }
            else {
                currentPlayerMoney -= shopUpgrade.GetUpgrade().price;
            }
        }

        // Replays saved purchases for the current level's location so the scene shows the new
        // level, then flags the bought object itself.
        if (Singleton<LevelScheduler>.Instance) {
            LoadAndApplyLocationPurchases(Singleton<LevelScheduler>.Instance.CurrentLevel.location.shopUpgradeId);
            var upgIdentifier = purchase.upgradable_Identifier;
            var retUpg = this.upgradables.Find(u => u.GetIdentifier() == upgIdentifier);
            if (retUpg != null) {
                retUpg.SetJustUpgraded(true);
            }
        }
    }

    public AllShopUpgrades GetAllShopUpgrades() {
        return this.AllShopUpgrades;
    }

    /// <summary>
    /// Writes saved levels onto the matching copies in shopUpgrades and returns that same list, not
    /// a new one. Entries are read in load order, so when an id appears twice the last one wins:
    /// with saved "A;1,A;2", item A ends at level 2.
    /// </summary>
    public List<UpgradeInfo> GetLocationShopItems(string locationId) {

        List<Purchase> purchases = LoadLocationPurchases(locationId);

        foreach (var purchase in purchases) {
            var retUpgr = this.shopUpgrades.Find(o => o.Id == purchase.upgradable_Identifier && !this.IsInRewards(o));

            if (retUpgr == null) {
                continue;
            }

            if (this.IsInRewards(retUpgr))
                continue;

            retUpgr.Level = purchase.upgradable_CurrentUpgradeLevel;
        }

        return this.shopUpgrades;
    }

    /// <summary>
    /// Collects each SMC tier's ShopUpgrade, skipping tiers without one; these are the tier's own
    /// objects, not copies.
    /// </summary>
    public List<UpgradeInfo> GetTierRewardShopItems() {

        List<SmcTier> retList = SmcManager.Instance.SmcSettings.SmcTiers;
        List<UpgradeInfo> retUpgradeInfoList = new List<UpgradeInfo>();

        foreach (var tier in retList) {
            if (tier.ShopUpgrade != null)
                retUpgradeInfoList.Add(tier.ShopUpgrade);
        }

        return retUpgradeInfoList;

    }

    /// <summary>
    /// Matches by reference, so only an object a tier holds directly counts as a reward.
    /// </summary>
    protected bool IsInRewards(UpgradeInfo upgradeInfo) {
        SmcTier retVal = SmcManager.Instance.SmcSettings.SmcTiers.FirstOrDefault(t => t != null && t.ShopUpgrade == upgradeInfo);
        return retVal != null;
    }

    #endregion

    #region Purchase Savings
    /// <summary>
    /// Walks the valid list backwards and drops fully upgraded items, so the result is in reverse
    /// order of FindValidUpgradables.
    /// </summary>
    protected void FindPurchasableUpgradables() {
        List<IUpgradable> allUpgradables = FindValidUpgradables();
        upgradables.Clear();
        for (int i = allUpgradables.Count - 1; i >= 0; i--) {
            if (allUpgradables[i].FullyUpgraded())
                continue;
            upgradables.Add(allUpgradables[i]);
        }

    }

    /// <summary>
    /// Selection sort by world z, smallest first, with O(n²) comparisons. The list is first copied
    /// in reverse; because the search runs from the end with a strict comparison, on equal z the
    /// item with the lowest copy index wins, which is the one latest in the original list. Example:
    /// z values 5, 1, 3 come out as 1, 3, 5.
    /// </summary>
    protected void SortUpgradablesByDepth() {
        if (upgradables == null || upgradables.Count < 2)
            return;
        List<IUpgradable> tempUpgradables = new List<IUpgradable>(upgradables.Count);
        int i = upgradables.Count;
        while (--i >= 0) {
            tempUpgradables.Add(upgradables[i]);
        }
        upgradables.Clear();
        while (tempUpgradables.Count > 0) {
            float frontZ = float.MaxValue;
            float z;
            int nearestIndex = 0;
            i = tempUpgradables.Count;
            while (--i >= 0) {
                z = tempUpgradables[i].GetGameObject().transform.position.z;
                if (z < frontZ) {
                    frontZ = z;
                    nearestIndex = i;
                }
            }
            upgradables.Add(tempUpgradables[nearestIndex]);
            tempUpgradables.RemoveAt(nearestIndex);
        }
    }

    #endregion

    #region Shop UI/UX
    private void SummonShopPopup() {
        var upgradePopup = PopupManager.PopWindow<BuyUpgradeTabbedPopup>(PopupManager.popupList.buyUpgradeTabbedPopup);
        upgradePopup.InitShopPopup();
    }

    /// <summary>
    /// Sorts first, so buttons are created from the last (largest z) upgradable down, then
    /// refreshes them all once. Each upgradable is made visible while the shop is open.
    /// </summary>
    protected void GenerateShopUI() {
        if (textLevelNumber != null) {
            textLevelNumber.text = "D " + Singleton<LevelScheduler>.Instance.CurrentLevel.levelNumber;
        }

        if (textMoneyNumber != null) {
            textMoneyNumber.text = currentPlayerMoney.ToString();
        }

        SortUpgradablesByDepth();

        shopButtons.Clear();
        int i = upgradables.Count;
        while (--i >= 0) {
            upgradables[i].DisplayUpgradable(true);

            ShopButton shopButton = Instantiate(upgradePriceTagPrefab, upgradablesParent);
            shopButton.upgradable = upgradables[i];
            shopButtons.Add(shopButton);
        }

        RefreshShopButtons();
    }

    protected void RefreshShopButtons() {
        for (int i = shopButtons.Count - 1; i >= 0; i--) {
            shopButtons[i].RefreshButton();
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, but the button leaves the list at once so
    /// later refreshes skip it.
    /// </summary>
    public void RemoveShopButton(ShopButton button) {
        Destroy(button.gameObject);
        shopButtons.Remove(button);
    }

    /// <summary>
    /// <reference>OnClick of Play Button state.</reference>
    /// </summary>
    public void OnShopPlayButtonPressed() {
        SFXSingletonPlayer.StaticPlay(buttonClickSFX, audioMixerGroup);
        // Re-enables the main canvas found in Awake before closing the shop, then forces a full
        // garbage collection.
        this.canvasMain.enabled = true;
        ShoppingFinished();

        GC.Collect();
    }

    public void OnShopButtonPressed() {
		var upgradePopup = PopupManager.PopWindow<BuyUpgradeTabbedPopup>(PopupManager.popupList.buyUpgradeTabbedPopup);
		upgradePopup.InitShopPopup();
    }

    /// <summary>
    /// Hides upgradables not available for gameplay, destroys every price-tag button, releases the
    /// Shop pointer block and raises shoppingFinished.
    /// </summary>
    protected void ShoppingFinished() {

        for (int i = upgradables.Count - 1; i >= 0; --i) {
            if (upgradables[i].IsAvailableForGameplay()) {
                continue;
            }
            upgradables[i].DisplayUpgradable(false);
        }

        for (int i = shopButtons.Count - 1; i >= 0; i--) {
            Destroy(shopButtons[i].gameObject);
        }

        shopButtons.Clear();

        PointerManager.Instance.SetBlockTo(GlobalStructures.BlockLayers.Shop, false);
        GameEventSystem.Events.shoppingFinished.Invoke();
    }

    /// <summary>
    /// Buys the upgradable's current tier with money only. Example: money 500 and price 300 apply
    /// level L, move CurrentUpgradeLevel to L+1 and leave 200. A price above the money, or below 0,
    /// returns with nothing changed.
    /// </summary>
    public void BuyUpgradeFromShopButton(ShopButton shopButton) {
        var upgradable = shopButton.upgradable;

        int price = upgradable.AvailableUpgrades[upgradable.CurrentUpgradeLevel].price;

        if (price > currentPlayerMoney || price < 0) {
            return;
        }

        upgradable.ApplyUpgradeLevel(upgradable.CurrentUpgradeLevel);
        upgradable.CurrentUpgradeLevel++;

        // A finished item loses its button here, before saving.
        if (upgradable.FullyUpgraded()) {
            RemoveShopButton(shopButton);
        }

        // Saves a snapshot of every valid upgradable's level under the location's name, replacing
        // what was stored. Money is deducted last, and its setter refreshes the remaining buttons.
        SaveLocationPurchases((Singleton<LevelScheduler>.Instance.CurrentLevel.location).name, GeneratePurchaseList());

        currentPlayerMoney -= price;
    }
    #endregion

    #region Finding Upgradables
    /// <summary>
    /// Unity's FindObjectsOfType returns only active objects, so inactive buttons or buyables are
    /// not collected.
    /// </summary>
    protected static List<IUpgradable> FindAllUpgradables() {
        List<IUpgradable> upgradableObjects = new List<IUpgradable>();

        var allGameButtonObjects = GameObject.FindObjectsOfType<GameButton>();
        upgradableObjects.AddRange(allGameButtonObjects); //works, but hardcoded - works on all, because inheritance

        var allBuyableObjects = GameObject.FindObjectsOfType<BuyableObject>();
        upgradableObjects.AddRange(allBuyableObjects);

        return upgradableObjects;
    }

    /// <summary>
    /// Valid means at least one upgrade entry and not hidden by a LevelVisibility for the current
    /// level. The backwards loop reverses the found order.
    /// </summary>
    protected static List<IUpgradable> FindValidUpgradables() {
        List<IUpgradable> allUpgradables = FindAllUpgradables();
        List<IUpgradable> validUpgradables = new List<IUpgradable>();

        for (int i = allUpgradables.Count - 1; i >= 0; i--) {
            // Check if it is a valid upgradable, it must have at least one upgrade available.
            if (allUpgradables[i].AvailableUpgrades == null || allUpgradables[i].AvailableUpgrades.Count < 1) {
                continue;
            }

            LevelVisibility levelVisibility = allUpgradables[i].GetGameObject().GetComponent<LevelVisibility>();
            if (levelVisibility && levelVisibility.ShouldHide(Singleton<LevelScheduler>.Instance.CurrentLevel)) {
                continue;
            }

            validUpgradables.Add(allUpgradables[i]);
        }

        return validUpgradables;
    }
    #endregion

    #region Purchase Savings
    /// <summary>
    /// Includes every valid upgradable, even those still at level 0, so the saved string mirrors
    /// the whole scene.
    /// </summary>
    protected List<Purchase> GeneratePurchaseList() {
        List<IUpgradable> allUpgradables = FindValidUpgradables();
        List<Purchase> purchaseList = new List<Purchase>();
        for (int i = allUpgradables.Count - 1; i >= 0; i--) {
            purchaseList.Add(new Purchase(allUpgradables[i]));
        }

        return purchaseList;
    }

    public static void LoadAndApplyAllLocationPurchases() {
        foreach (Location location in Instance.applyLocationUpgrades) {
            LoadAndApplyLocationPurchases(location.name);
        }
    }

    /// <summary>
    /// Combines the location's purchases (with the AllLevels ones) and the "Rewards" purchases,
    /// then brings each valid upgradable in the scene to its saved level.
    /// </summary>
    public static void LoadAndApplyLocationPurchases(
        string locationName) {
        List<Purchase> purchases = LoadLocationPurchases(locationName);
        purchases.AddRange(LoadRewardPurchases());

        /// APPLY PURCHASE
        List<IUpgradable> allUpgradables = FindValidUpgradables();
        for (int i = allUpgradables.Count - 1; i >= 0; i--) {
            IUpgradable upgradable = allUpgradables[i];
            string upgradableIdentifier = upgradable.GetIdentifier();

            // If the current upgrade level is greater than 0 but less than what it should be, it means that we are showing
            // the user a preview of the new upgrade state. Reset it to the original upgrade state so we can apply the new one.
            if (upgradable.CurrentUpgradeLevel > 0) {
                // Re-applies levels 0 through CurrentUpgradeLevel-1 in order.
                for (int j = 0; j < upgradable.CurrentUpgradeLevel; j++) {
                    upgradable.ApplyUpgradeLevel(j);
                }
            }

            // Searches from the end, so the last matching entry in the combined list decides.
            // BuyItem puts the new purchase first and SaveLocationPurchases writes lists reversed,
            // so the newest entry ends up last among the location's entries: buying A at level 2
            // over a stored A;1 saves "A;1,A;2", and this loop finds A;2.
            for (int j = purchases.Count - 1; j >= 0; j--) {
                if (upgradableIdentifier == purchases[j].upgradable_Identifier) {
                    // Levels already reached were re-applied above, so only those from the current
                    // level up to the saved level are applied; a saved level at or below the
                    // current one applies nothing but still becomes CurrentUpgradeLevel.
                    int initialLvl = upgradable.CurrentUpgradeLevel > 0 ? upgradable.CurrentUpgradeLevel : 0;

                    for (int k = initialLvl; k < purchases[j].upgradable_CurrentUpgradeLevel; k++) {
                        upgradable.ApplyUpgradeLevel(k);
                    }
                    var retValStr = justUpgradedIndentyfiers.Find(o => o == purchases[j].upgradable_Identifier);
                    upgradable.SetJustUpgraded(retValStr != null);
                    upgradable.CurrentUpgradeLevel = purchases[j].upgradable_CurrentUpgradeLevel;

                    break;
                }
            }

            // Objects not available for gameplay are hidden, including ones with no saved
            // purchase.
            upgradable.DisplayUpgradable(upgradable.IsAvailableForGameplay());


        }
    }

    /// <summary>
    /// BuyItem adds identifiers and nothing in this class removes them, so an item stays marked
    /// just upgraded for every later replay while the process runs.
    /// </summary>
    private static List<string> justUpgradedIndentyfiers = new List<string>();

    /// <summary>
    /// Writes the list from last to first, joined by ','; an empty list stores an empty string. The
    /// key is the location name plus "_Purchases".
    /// </summary>
    protected static void SaveLocationPurchases(string locationName, List<Purchase> purchases, bool add = false) {
        char separator = Purchase.PurchaseSeparator;

        StringBuilder sb = new StringBuilder();
        for (int i = purchases.Count - 1; i >= 0; i--) {
            sb.Append(purchases[i].Serialize());
            sb.Append(i == 0 ? string.Empty : separator.ToString());
        }

        PlayerData.SaveString(locationName + "_Purchases", sb.ToString());
    }

    /// <summary>
    /// Reads the location's string and the shared AllLevels string and joins them with ',' only
    /// when both are non-empty. Example: "A;1" and "B;2" give "A;1,B;2"; an empty location string
    /// gives just "B;2"; both empty give an empty list.
    /// </summary>
    protected static List<Purchase> LoadLocationPurchases(string locationName) {
        List<Purchase> purchases = new List<Purchase>();

        string savedString = PlayerData.LoadString(locationName + "_Purchases");

        // Load all Level upgrades
        string savedStringAllLevels = PlayerData.LoadString(AllLocationUpgradeKey + "_Purchases");

        // Merge the two strings
        if (!string.IsNullOrEmpty(savedString) && !string.IsNullOrEmpty(savedStringAllLevels))
            savedStringAllLevels = string.Format("{0}{1}", Purchase.PurchaseSeparator, savedStringAllLevels);

        savedString += savedStringAllLevels;

        if (string.IsNullOrEmpty(savedString)) {
            return purchases;
        }

        string[] serializedPurchases = savedString.Split(Purchase.PurchaseSeparator);

        for (int i = 0; i < serializedPurchases.Length; ++i) {
            purchases.Add(new Purchase(serializedPurchases[i]));
        }

        return purchases;
    }

    /// <summary>
    /// Reward purchases sit under the "Rewards" location key and go through the same merge with
    /// AllLevels.
    /// </summary>
    protected static List<Purchase> LoadRewardPurchases() {

        return LoadLocationPurchases("Rewards");

    }
    #endregion

    #region Cheat Functions
    /// <summary>
    /// Adds 1000 through the property, so the amount is saved and the buttons refresh.
    /// </summary>
    [CheatFunction(CheatCategory.Data)]
    public static void GiveMoney() {
        if (Instance) {
            Instance.currentPlayerMoney += 1000;
        }
    }

    [CheatFunction(CheatCategory.Data, true)]
    public static void UnlockShop() {
        // Stores 1 under the plain "AllLevels" key, which is separate from the
        // "AllLevels_Purchases" purchase key.
        PlayerData.SaveInt(AllLocationUpgradeKey, 1);
        GameEventSystem.Events.shopTutorialPassed.Invoke();
    }

    [CheatFunction(CheatCategory.Data, true)]
    public static void SetMoneyTo(int money) {
        if (Instance) {
            Instance.currentPlayerMoney = money;
        }
    }

    /// <summary>
    /// For each button, raises the money by exactly the next tier's price and buys it until the
    /// item is fully upgraded. Walking the buttons from the end keeps index i valid when
    /// BuyUpgradeFromShopButton removes the finished button.
    /// </summary>
    [CheatFunction(CheatCategory.Data, true)]
    public static void ShopBuyEverything() {
        if (Instance) {
            for (int i = Instance.shopButtons.Count - 1; i >= 0; i--) {
                IUpgradable upgradable = Instance.shopButtons[i].upgradable;
                while (!upgradable.FullyUpgraded()) {
                    Shop.SetMoneyTo(Instance.currentPlayerMoney + upgradable.AvailableUpgrades[upgradable.CurrentUpgradeLevel].price);
                    Instance.BuyUpgradeFromShopButton(Instance.shopButtons[i]);
                }
            }
        }
    }
    #endregion
}
