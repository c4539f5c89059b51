/*
 * Shop popup that lists the upgrade items for one location at a time, with location tabs, gold and
 * diamond counters, and back and play buttons. InitShopPopup picks the location (a free-reward
 * key, the given balancing, or the current level), builds the tabs and calls TabClick. TabClick
 * asks Shop for that location's items and rebuilds the grid through FillScroll. Clicking an item
 * either opens a ShopBuyPopup behind a blur, or, for a free upgrade, buys it and closes the shop
 * after a short celebration. The map tutorial flag on Shop changes how clicks, buttons and closing
 * behave.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanriTec;
using UnityEngine.Events;
using ELRENOR;

public class BuyUpgradeTabbedPopup : PhonePopup
{
	#region Fields
    internal UpgradeInfo freeUpgradeItemInfo;
    private LevelBalancing _balancing;
    private bool _lerp;

	[SerializeField] private int itemsMaxAmount = 9;
	[SerializeField] private float scrollDecelerationRate = 10f;
	
    [SerializeField] private string localRewardKey;
	[SerializeField] private GameObject glow, blurObject, swipePage;
	[SerializeField] private CanvasGroup locationTabsGroup;
	[SerializeField] private ShopTutorial shopTutorial;
	[SerializeField] private Button playButton, backButton;
	[SerializeField] private List<UpgradeShopTab> shopTabs;

	[SerializeField]private UpgradeItem itemPrefab;
	[SerializeField] private ShopStat shopStatPrefab;
	[SerializeField] public Transform shopStatsParent;

	[SerializeField] private TextMeshProUGUI locationText;
	[SerializeField] private TextMeshProUGUI goldCountText, diamondCountText;
	[SerializeField] private TextMeshProUGUI page, currentLocationText;

    [SerializeField] private RectTransform container;
    [SerializeField] private VerticalLayoutGroup contentLayout;
    [SerializeField] private ScrollRect contentScrollRect;
    private UpgradeItem freeUpgardeItem;

    private bool calledFromHomeScreen;

    private Vector2 _lerpTo = Vector2.zero;

    private List<UpgradeItem> upgradeItems = new List<UpgradeItem>();
    private List<UpgradeInfo> allItemsInfo;
    private List<ShopStat> shopStats;

    private int currentPage;
    private string locationId;

    private UpgradeShopTab currentTab;
    private ShopBuyPopup shopBuyPopup;

    private bool closing;

    private Color sideMaskColor;
	#endregion

    /// <summary>
    /// Replaces every listener on both buttons with the one callback, so if this runs after
    /// InitShopPopup, the listeners InitShopPopup added are dropped. When a tutorial is assigned,
    /// either button also clears the map tutorial flag.
    /// </summary>
    public void AddPlayButtonsCallbackss(UnityAction callback)
    {
        backButton.onClick.RemoveAllListeners();
        backButton.onClick.AddListener(callback);

        playButton.onClick.RemoveAllListeners();
        playButton.onClick.AddListener(callback);

        if (shopTutorial)
        {
            playButton.onClick.AddListener(EndShopTutorial);
            backButton.onClick.AddListener(EndShopTutorial);
        }
    }

    /// <summary>
    /// While the map tutorial is showing, only the tab notifications and any open buy popup are
    /// shut. The popup itself stays open, and the level pause, close event and play-button blocker
    /// are left as they are.
    /// </summary>
    public override void Close()
    {
        if (currentTab)
        {
            currentTab.DisableNotifications();
        }

        if(shopBuyPopup != null)
        {
            shopBuyPopup.Close();
        }

        if (Shop.Instance.ShowingMapTutorial)
            return;

        base.Close();

        if (LevelScheduler.Instance != null)
        {
            LevelScheduler.Instance.PausedInUi = false;
        }

        GameEventSystem.Events.closeOfShop.Invoke();
        WorldMapLevelPopup.playButtonBlocker = false;
    }

    /// <summary>
    /// Returns the balancing given to InitShopPopup, which is null when the shop was opened for the
    /// current level.
    /// </summary>
    public LevelBalancing GetCurrentLocation()
    {
        return _balancing;
    }

    public void InitShopPopup(LevelBalancing balancing = null, UpgradeInfo freeUpgrade = null, bool isFromMap = false)
    {
        Init(false);
        freeUpgradeItemInfo = freeUpgrade;
        calledFromHomeScreen = isFromMap;
        _balancing = balancing;
        transform.localScale = Vector3.one;
        // Location precedence: a free upgrade uses localRewardKey; otherwise the passed
        // balancing's shop location is used; otherwise the current scheduled level's.
        locationId = freeUpgrade != null ? localRewardKey : _balancing == null ? LevelScheduler.Instance.CurrentLevel.location.shopUpgradeId : _balancing.location.shopUpgradeId;
        currentPage = 0;

        UpdateItemsInfo(null);
        UpdateGoldCount();
        UpdateDiamondCount();

        // With a balancing, the buttons go to world-map handling (back closes, play may show an
        // ad). Without one, both buttons start the level.
        if (_balancing != null)
        {
            backButton.gameObject.SetActive(true);
            backButton.onClick.AddListener(OnWorldMapBackButtonClicked);

            playButton.onClick.AddListener(OnWorldMapPlayButtonClicked);
        }
        else
        {
            backButton.onClick.AddListener(StartLevel);
            playButton.onClick.AddListener(StartLevel);
        }

        if (freeUpgradeItemInfo != null)
        {
            InitFreeUpgradeTabs();
            TabClick(currentTab);

            // The free item is taken as the last entry of the location list. Its UpgradeItem
            // shares that index because FillScroll creates cards in list order.
            var freeIndex = allItemsInfo.Count - 1;
            freeUpgardeItem = upgradeItems[freeIndex];
            freeUpgardeItem.Init(freeUpgradeItemInfo, null, this, false);
            ScrollToUpgradeItem(freeIndex);

            // Both buttons are hidden, so the only way forward is clicking the free item.
            playButton.gameObject.SetActive(false);
            backButton.interactable = false;
            backButton.gameObject.SetActive(false);
        }
        else
        {
            InitTabs();
            TabClick(currentTab);
        }

        // The tutorial runs unless forceUnlockAll is set, and the saved key Shop_Tutorial_Showed2
        // records that it was shown.
        if (Shop.Instance.ShowingMapTutorial && !UpgradeInfo.forceUnlockAll)
        {
            StartTutorial();
            PlayerData.SaveInt("Shop_Tutorial_Showed" + 2, 1);
        }
    }

    public void ItemClicked(UpgradeItem item, UpgradeInfo info)
    {
        // Ignores clicks while a free-upgrade coroutine is running.
        if (closing)
            return;

        if (info.FreeUpgrade && !info.IsMaxed())
        {
            StartCoroutine(FreeUpgradeClicked(info));
            return;
        }

        if (Shop.Instance.ShowingMapTutorial)
        {
            shopTutorial.CloseUpgradeBalloon();
        }

        // The item's collected ShopStats are passed so the buy popup can show its bonuses. The
        // blur stays on until the shopBuyPopupClosed event turns it off.
        shopBuyPopup = PopupManager.PopWindow<ShopBuyPopup>(PopupManager.popupList.ShopBuyPopup, false, false, string.Empty, false);
        shopBuyPopup.Init(info, this, item.ShopStats);

        SetBlurActive(true);
    }
	/// <summary>
	/// Scrolls to the unlocked item whose unlock levels include the highest level number above 1.
	/// Ties keep the earlier item because the test is strict. For example, items unlocking after
	/// levels 3 and 5 give the second item's index; with none, index 0 (the top) is used.
	/// </summary>
	public void ScrollToLastUpgradeItem()
	{
		var scrollIndex = 0;
		var lastHighestBalancing = 1;

		for (var i = 0; i < upgradeItems.Count; i++)
		{
			if (upgradeItems[i].IsLocked || upgradeItems[i].UpgradeInfo == null || !upgradeItems[i].UpgradeInfo.IsUnlocked || upgradeItems[i].UpgradeInfo.UnlockAfterBalancings == null) continue;

            foreach (var scheduledLvl in upgradeItems[i].UpgradeInfo.UnlockAfterBalancings)
            {
                if (scheduledLvl == null || scheduledLvl.levelNumber <= lastHighestBalancing) continue;

                lastHighestBalancing = scheduledLvl.levelNumber;
                scrollIndex = i;
            }
		}

		ScrollToUpgradeItem(scrollIndex);
	}
    public void ScrollToUpgradeItem(int index)
	{
		// Row is index divided by column count: index 7 in a three-column grid is row 2, so the
		// content moves up by two cell heights.
		var height = container.GetComponent<GridLayoutGroup>().cellSize.y;
		var rowSize = index / container.GetComponent<GridLayoutGroup>().constraintCount;
		
        // The ScrollRect is off while the position is written, so the jump is set directly rather
        // than through its scrolling.
        contentScrollRect.enabled = false;
		contentScrollRect.content.anchoredPosition = new Vector2(contentScrollRect.content.anchoredPosition.x, height * rowSize);
		contentScrollRect.enabled = true;
	}

    public void SetBlurActive(bool val)
    {
        // Tabs cannot be clicked while the blur is shown.
        locationTabsGroup.interactable = !val;
        blurObject.SetActive(val);
    }

    public void SetButtonsActive(bool backButtonActive, bool playButtonActive)
    {
        backButton.gameObject.SetActive(backButtonActive);
        playButton.gameObject.SetActive(playButtonActive);
    }

    public void StartLevel()
    {
        Close();

        Shop.Instance.OnShopPlayButtonPressed();
    }

    /// <summary>
    /// Re-clicking the active tab refills the grid at once, while switching tabs animates the
    /// refill through ChangeTabsCoroutine. In both cases the Shop is re-initialised for the tab's
    /// location before the items are fetched.
    /// </summary>
    public void TabClick(UpgradeShopTab upgradeShopTab)
    {
        var sameTab = true;

        if (currentTab != null && currentTab != upgradeShopTab)
        {
            currentTab.DisableNotifications();
            sameTab = false;
        }

        currentTab.Set(false, calledFromHomeScreen);
        currentTab = upgradeShopTab;
        currentTab.Set(true, calledFromHomeScreen);

        locationId = currentTab.UpgradeLocationId;

        Shop.Instance.InitShop(locationId);
        UpdateItemsInfo(null);

        if (!sameTab)
        {
            StartCoroutine(ChangeTabsCoroutine());
        }
        else
        {
            FillScroll();
        }

        var locationLocalization = ELRENOR.Localization.Localize(upgradeShopTab.UpgradeLocationId);
        currentLocationText.text = locationLocalization;

        // A tab that shows notifications jumps to its newest unlocked item.
        if (upgradeShopTab.NotifValue > 0)
        {
            ScrollToLastUpgradeItem();
        }
    }

    /// <summary>
    /// Re-reads the location's item list from Shop and refreshes both currency labels. When given a
    /// just-bought item, it also plays that card's upgrade feedback.
    /// </summary>
    public void UpdateItemsInfo(UpgradeInfo justUpgraded)
    {
        allItemsInfo = Shop.Instance.GetLocationShopItems(locationId);

        if (justUpgraded != null)
        {
            var upgradeItem = upgradeItems.Find(u => u.UpgradeInfo == justUpgraded);

            // The free item is refreshed through its own reference rather than by lookup in the
            // list.
            if (justUpgraded == freeUpgradeItemInfo)
            {
                freeUpgardeItem.RefreshUI();
                freeUpgardeItem.AnimateMaxed();
                freeUpgardeItem.JustUpgradedFeedback(0);
            }
            else
            {
                upgradeItem.RefreshUI();
                upgradeItem.AnimateMaxed();
                upgradeItem.JustUpgradedFeedback(0);
            }

            // In the tutorial, a purchase moves the tutorial on to the play button and enables
            // that button.
            if (Shop.Instance.ShowingMapTutorial)
            {
                shopTutorial.ShowPlayButtonBalloon();
                playButton.interactable = true;
            }
        }

        UpdateGoldCount();
        UpdateDiamondCount();
    }

    protected override void FadeTransition()
    {
        if (transitionAnimator != null)
        {
            transitionAnimator.SetTrigger("CrossFadeLong");
        }
    }

    private void AdCallback(AdStatus status)
    {
        // The level starts only after a fully watched ad.
        if (status == AdStatus.WatchSuccessful)
            LevelsManifest.StartLevel(_balancing);
    }

    /// <summary>
    /// Keeps one ShopStat per localized bonus name, shared across all items. An existing stat is
    /// refilled as its Value times the bonus; a new one starts at 80% of the bonus. Either way, the
    /// stat is added to the item's own list. For example, CurrentVal 0.5 gives a new stat a fill of
    /// 0.4, and a maxed upgrade counts as 1 (new fill 0.8).
    /// </summary>
    private void AddStatsForUpgrade(UpgradeItem upgradeItem, UpgradeInfo upgradeInfo)
    {
        var upgrade = upgradeInfo.GetUpgrade();

        foreach (var stat in upgrade.bonuses)
        {
            var locBonusName = stat.LocalizedName;
            var shopStat = shopStats.FirstOrDefault(v => v.BonusName == locBonusName);

            if (shopStat != null)
            {
                var fillVal = shopStat.Value * (upgradeInfo.IsMaxed() ? 1 : stat.CurrentVal);
                shopStat.SetFill(fillVal);
                upgradeItem.ShopStats.Add(shopStat);
            }
            else
            {
                var instance = Instantiate(shopStatPrefab, shopStatsParent);

                instance.gameObject.SetActive(true);

                var val = upgradeInfo.IsMaxed() ? 1 : stat.CurrentVal;
                var fillVal = val * 0.8f;
                instance.Init(locBonusName, string.Empty, stat.bonusIconBig, fillVal);

                upgradeItem.ShopStats.Add(instance);
                shopStats.Add(instance);
            }
        }
    }

    /// <summary>
    /// Slides the list down 750 units over 0.2 s and rebuilds it once that slide has finished. It
    /// then resets the list to the top and, a frame later, slides it back.
    /// </summary>
    private IEnumerator ChangeTabsCoroutine()
    {
        LeanTween.moveY(contentScrollRect.GetComponent<RectTransform>(), -750, 0.2f);

        yield return new WaitForSeconds(0.22f);

        FillScroll();

        contentScrollRect.verticalNormalizedPosition = 1;

        yield return null;

        LeanTween.moveY(contentScrollRect.GetComponent<RectTransform>(), 0, 0.2f);
    }

    private void EndShopTutorial()
    {
        Shop.Instance.ShowingMapTutorial = false;
    }

    /// <summary>
    /// Destroys all item cards and stat bars and rebuilds both from allItemsInfo, so allItemsInfo
    /// must be current before this runs.
    /// </summary>
    private void FillScroll()
    {
        if (container.childCount > 0)
            container.DestroyAllChildren();

        if (shopStatsParent.childCount > 0)
            shopStatsParent.DestroyAllChildren();

        upgradeItems.Clear();
            
        // The grid holds at least itemsMaxAmount cards and grows in rows of three. With 9, for
        // example, 10 items give 12 cards and 14 items give 15. Slots beyond the item list become
        // unused cards.
        var itemsAmount = itemsMaxAmount + (allItemsInfo.Count <= itemsMaxAmount ? 0 : ((allItemsInfo.Count - itemsMaxAmount) / 3 + 1) * 3);
        shopStats = new List<ShopStat>();

        for (var i = 0; i < itemsAmount; i++)
        {
            var upgradeItem = Instantiate(itemPrefab);

            if (i < allItemsInfo.Count)
            {
                var isLocked = !allItemsInfo[i].IsUnlocked;

                // Outside the tutorial, a tutorial upgrade that is not maxed is shown locked.
                if (allItemsInfo[i].TutorialUpgrade && !Shop.Instance.ShowingMapTutorial && !allItemsInfo[i].IsMaxed())
                    isLocked = true;

                upgradeItem.Init(allItemsInfo[i], container, this, isLocked);
                AddStatsForUpgrade(upgradeItem, allItemsInfo[i]);
            }
            else
            {
                // Once the last level has a result, no unused cards are made and building stops at
                // the first empty slot.
                if (MainScreenController.Instance != null && ScoreSystem.HasLevelResult(MainScreenController.Instance.LastLevel))
                {
                    Destroy(upgradeItem.gameObject);
                    return;
                }

                upgradeItem.InitUnused(container);
            }

            upgradeItems.Add(upgradeItem);

            upgradeItem.name = i.ToString();
        }

        // Forcing a canvas update and toggling the layout group off and on makes it lay out the
        // new cards straight away.
        Canvas.ForceUpdateCanvases();
        contentLayout.enabled = false;
        contentLayout.enabled = true;
    }

    /// <summary>
    /// closing stays set for about 1.5 s, so other item clicks are ignored during the confetti.
    /// </summary>
    private IEnumerator FreeUpgradeClicked(UpgradeInfo info)
    {
        closing = true;

        Shop.Instance.BuyItem(info);
        UpdateItemsInfo(info);

        GameEventSystem.Events.ConfettiParticleSpawn.Invoke();
        yield return new WaitForSeconds(0.5f);

        GameEventSystem.Events.ConfettiParticleSpawn.Invoke();

        yield return new WaitForSeconds(1);

        Shop.JustUnlockedUpgradeForBuyable = freeUpgradeItemInfo;

        closing = false;

        // Finishing the free reward returns to play: the shop closes, the play flow runs, a
        // playing cinematic resumes and the scene freeze is lifted.
        if (freeUpgradeItemInfo != null)
        {
            Close();
            Shop.Instance.OnShopPlayButtonPressed();
            
            if(CineDirectorController.CinePlaying)
            {
                CineDirectorController.Instance.Director.Resume();
            }	

            GameEventSystem.Events.freezeSceneOnOverlayDialog.Invoke(false);
        }
    }

    private void InitFreeUpgradeTabs()
    {
        InitTabs();
    }

    /// <summary>
    /// Marks the tab whose location matches locationId as current. If none matches, currentTab
    /// keeps its earlier value.
    /// </summary>
    private void InitTabs()
    {
        foreach (var tab in shopTabs)
        {
            tab.InitTab(this);

            if (tab.UpgradeLocationId == locationId)
            {
                tab.Set(true, calledFromHomeScreen);
                currentTab = tab;
            }
            else
            {
                tab.Set(false, calledFromHomeScreen);
            }
        }
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    /// <summary>
    /// Listeners are registered with this object as owner, so OnDisable removes them together.
    /// Gold, unlike diamonds, is refreshed only by explicit calls.
    /// </summary>
    private void OnEnable()
    {
        GameEventSystem.Events.diamondsCountChanged.AddListener(UpdateDiamondCount, this);
        GameEventSystem.Events.shopBuyPopupClosed.AddListener(OnShopBuyPopupCloseFromBackButton, this);
    }

    private void OnShopBuyPopupCloseFromBackButton()
    {
        SetBlurActive(false);
    }

    /// <summary>
    /// During the map tutorial, back also ends the tutorial and starts the level rather than only
    /// closing.
    /// </summary>
    private void OnWorldMapBackButtonClicked()
    {
        if (Shop.Instance.ShowingMapTutorial)
        {
            Shop.Instance.ShowingMapTutorial = false;
            Close();
            LevelsManifest.StartLevel(_balancing);
            return;
        }

        Close();
    }

    /// <summary>
    /// Outside the tutorial, play closes the shop and shows an ad, and AdCallback then starts the
    /// level. In the tutorial, the level starts with no ad.
    /// </summary>
    private void OnWorldMapPlayButtonClicked()
    {
        MainScreenController.SetLastPlayedLevelAndChapter(_balancing);

        if (Shop.Instance.ShowingMapTutorial)
        {
            Shop.Instance.ShowingMapTutorial = false;
            Close();
            LevelsManifest.StartLevel(_balancing);
            return;
        }

        Close();

        PellaNo.AdsManager.ShowAd(_balancing, AdCallback);
    }

    /// <summary>
    /// Locks the tabs, scrolling and play button, and hides every non-tutorial card behind an
    /// invisible block. Each tutorial upgrade is bought through the Shop, and cards without
    /// UpgradeInfo are skipped.
    /// </summary>
    private void StartTutorial()
    {
        foreach (var tab in shopTabs)
        {
            tab.SetInteractable(false);
        }

        shopTutorial.Initialize(this);
        contentScrollRect.enabled = false;
        playButton.interactable = false;

        foreach (var upgradeItem in upgradeItems)
        {
            if (!upgradeItem.UpgradeInfo)
                continue;

            if (!upgradeItem.UpgradeInfo.TutorialUpgrade)
            {
                upgradeItem.SetInvisibleBlock();
            }
            else
            {
                Shop.Instance.BuyItem(upgradeItem.UpgradeInfo);
            }
        }
    }

	/// <summary>
	/// Eases container toward _lerpTo each frame. With rate 10 and a 0.016 s frame, it closes 16%
	/// of the gap per frame. Within 0.5 units it snaps to the target and stops the scroll velocity.
	/// </summary>
	private void Update()
	{
		if (_lerp)
		{
			var lSpeed = Mathf.Min(scrollDecelerationRate * Time.deltaTime, 1);

			container.anchoredPosition = Vector2.Lerp(container.anchoredPosition, _lerpTo, lSpeed);

			if (Vector2.SqrMagnitude(container.anchoredPosition - _lerpTo) < 0.25f)
			{
				container.anchoredPosition = _lerpTo;
				_lerp = false;
				contentScrollRect.velocity = Vector2.zero;
			}
		}
	}

	private void UpdateDiamondCount()
    {
        diamondCountText.text = ScoreSystem.GetAvailableDiamonds().ToString();
    }

    private void UpdateGoldCount()
    {
        goldCountText.text = PlayerData.LoadInt("PlayerMoney").ToString();
    }
}
