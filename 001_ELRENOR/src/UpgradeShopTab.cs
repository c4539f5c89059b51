/*
 * Drives one tab of the tabbed upgrade shop popup: its active sprite, its lock state and a badge
 * counting upgrades for its UpgradeLocationId. The popup must call InitTab, which wires the click
 * and computes the badge from per-upgrade states saved in PlayerData. Clicking forwards to the
 * popup and clears the badge, moving saved states from ReadyToUnlock to NewUnlock.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeShopTab : ELRENORMono
{
    public string UpgradeLocationId;

    [SerializeField] private Sprite disableSprite;
    [SerializeField] private Sprite enableSprite;
    [SerializeField] private Image tabImage;
    [SerializeField] private Button button;
    [SerializeField] private GameObject activeIndicator;
    [SerializeField] private NotificationCounter notificationCounter;
    /// <summary>
    /// When set, Awake unlocks the tab once a result for this level exists.
    /// </summary>
    [SerializeField] private LevelBalancing unlockAfter;
    [SerializeField] private GameObject lockObj;
    [SerializeField] private bool isRewardTab;

    private BuyUpgradeTabbedPopup shop;
    private int notifValue;
    /// <summary>
    /// Set once the tab has been shown, after which hiding it no longer relocks it.
    /// </summary>
    private bool unlockForThatRun;
    public int NotifValue { get => notifValue; }

    public bool IsLocked { get => lockObj.activeSelf; }

    private void Awake()
    {
        if (unlockAfter != null)
        {
            if (ScoreSystem.HasLevelResult(unlockAfter))
            {
                SetLocked(false);
            }
        }
    }
    public void InitTab(BuyUpgradeTabbedPopup upgradeShop)
    {
        shop = upgradeShop;
        button.onClick.AddListener(Click);
        InitNotificationCounter();
    }

    public void Set(bool show, bool calledFromMapScreen = false)
    {
        if (show)
        {
            unlockForThatRun = true;
        }

        tabImage.sprite = show ? enableSprite : disableSprite;
        activeIndicator.SetActive(show);

        // Trace: show=true unlocks; show=false before any show locks; show=false after a show
        // leaves the lock alone. Map-screen calls and reward tabs never touch the lock.
        if (!calledFromMapScreen && !isRewardTab && (show || !unlockForThatRun))
        {
            SetLocked(!show);
        }
    }

    private void Click()
    {
        shop.TabClick(this);
        DisableNotifications();
    }

    public void SetInteractable(bool enableButton)
    {
        button.interactable = enableButton;
    }

    public void SetLocked(bool locked)
    {
        // Locking also disables the button and hides the badge, and IsLocked reads the lock object
        // back.
        button.interactable = !locked;
        lockObj.SetActive(locked);
        notificationCounter.gameObject.SetActive(!locked);
    }
    
    private void InitNotificationCounter()
    {
        AllShopUpgrades allShopUpgrades = Shop.Instance.GetAllShopUpgrades();

        for (int i = 0; i < allShopUpgrades.Upgrades.Count; i++)
        {
            if (allShopUpgrades.Upgrades[i].LocationUpgradeId != UpgradeLocationId) continue;

            // States are keyed by the upgrade's index in the full list and default to 0 when
            // nothing is saved.
            int currentUpgradeState = PlayerData.LoadInt("Shop_Item_State" + i, 0);
            // A newly eligible upgrade is saved as ReadyToUnlock and counted. The second check
            // still sees the old value, so it is not counted twice.
            if (currentUpgradeState == (int)eUpgradeStates.NotUnlocked && allShopUpgrades.Upgrades[i].Unlocked() && !allShopUpgrades.Upgrades[i].IsCurrentLevelFreeUpgrade())
            {
                PlayerData.SaveInt("Shop_Item_State" + i, (int)eUpgradeStates.ReadyToUnlock);
                notifValue++;
            }
            if (currentUpgradeState == (int)eUpgradeStates.ReadyToUnlock)
            {
                notifValue++;
            }
        }
        notificationCounter.SetCountText(notifValue);
    }
    
    public void DisableNotifications()
    {
        // With a zero count nothing was pending, so the saved-state loop is skipped.
        if (notifValue == 0)
        {
            return;
        }

        notifValue = 0;
        notificationCounter.SetCountText(notifValue);
        AllShopUpgrades allShopUpgrades = Shop.Instance.GetAllShopUpgrades();

        for (int i = 0; i < allShopUpgrades.Upgrades.Count; i++)
        {
            if (allShopUpgrades.Upgrades[i].LocationUpgradeId != UpgradeLocationId) continue;
            
            int currentUpgradeState = PlayerData.LoadInt("Shop_Item_State" + i, 0);
            if (currentUpgradeState == (int)eUpgradeStates.ReadyToUnlock)
            {
                // NewUnlock keeps these upgrades out of the badge the next time
                // InitNotificationCounter runs.
                PlayerData.SaveInt("Shop_Item_State" + i, (int)eUpgradeStates.NewUnlock);
            }
        }
    }
}
