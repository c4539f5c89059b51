/*
 * An upgradable scene object whose upgrade level decides whether its sprite shows and which
 * bonuses run. Awake subscribes to the start-of-shift event and defaults the shop id to the
 * object's name; when a Shop instance exists, it also calls IsJustUpgraded. Each shift start
 * re-evaluates visibility and pops particles if the just-upgraded flag is set. ApplyUpgradeLevel
 * swaps in the chosen upgrade's sprite and runs that upgrade's bonuses on this object, then on
 * each listed Station and GameButton.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

public class BuyableObject : ELRENORMono, IUpgradable
{
    [SerializeField] protected SpriteRenderer spriteRenderer;
    [Space(6)][SerializeField]  protected List<ShopUpgrade> availableUpgrades;
    public List<ShopUpgrade> AvailableUpgrades
    {
        get => availableUpgrades;
        set => availableUpgrades = value;
    }
    /// <summary>
    /// Level 0 means not bought: IsAvailableForGameplay needs a level above zero, and FullyUpgraded
    /// compares the level with the upgrade count.
    /// </summary>
    [SerializeField] protected int currentUpgradeLevel;
    public int CurrentUpgradeLevel
    {
        get => currentUpgradeLevel;
        set => currentUpgradeLevel = value;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    /// <summary>
    /// GetShopId returns this value; if it is left empty, Awake replaces it with the GameObject's
    /// name.
    /// </summary>
    [SerializeField] private string shopUpgradeId;
    [AnchorRef(hideForward = true)]
    public AnchorReference shopOutlinePosition;
    [AnchorRef(iconNameFunction = "priceTagIcon", hideForward = true)]
    public AnchorReference shopPriceTagPosition;
    /// <summary>
    /// When this is set, DisplayUpgradable keeps the sprite enabled even at level 0.
    /// </summary>
    public bool notDisableImage;
    /// <summary>
    /// Getting reads the anchor's world position, while setting writes its screen offset.
    /// </summary>
    public Vector2 ShopPriceTagPosition
    {
        get => shopPriceTagPosition.WorldPosition;
        set => shopPriceTagPosition.ScreenOffset = value;
    }
    public Vector2 ShopOutlinePosition
    {
        get => shopOutlinePosition.WorldPosition;
        set => shopOutlinePosition.ScreenOffset = value;
    }


    public List<Station> Upgradables;
    public List<GameButton> ButtonUpgradables;

    [SerializeField] protected Pulse Pulse;
    
    
    protected void Awake()
    {
        // The listener is registered in Awake rather than OnEnable and re-added in OnDisable, so
        // shift starts are still handled while disabled; OnDestroy removes it.
        GameEventSystem.Events.startOfShift.AddListener(OnStartOfShift, this);
        if(string.IsNullOrEmpty(shopUpgradeId))
            shopUpgradeId = name;
        if (Shop.Instance)
            Shop.Instance.IsJustUpgraded(this);
    }

    private void ShoppingFinished()
    {
        
    }

    protected virtual void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.shoppingFinished.AddListener(ShoppingFinished);
        }

        DisplayUpgradable(IsAvailableForGameplay());
    }
    protected virtual void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
        // The start-of-shift listener from Awake shares this context, so it is registered again.
        GameEventSystem.Events.startOfShift.AddListener(OnStartOfShift, this);
    }

    protected void OnDestroy()
    {
        GameEventSystem.Events.startOfShift.RemoveListener(OnStartOfShift);
    }
    protected void OnStartOfShift(LevelComposition levelCompo)
    {
        DisplayUpgradable(IsAvailableForGameplay());
        if (justUpgraded)
            FlickBlink();
    }
        

    public bool IsAvailableForGameplay()
    {
        return CurrentUpgradeLevel > 0;
    }

    public bool FullyUpgraded()
    {
        // With three upgrades, level 3 or higher counts as fully upgraded.
        return CurrentUpgradeLevel >= AvailableUpgrades.Count;
    }

    
    public void DisplayUpgradable(bool display = true)
    {
        if (spriteRenderer == null)
            return;
        if (notDisableImage)
        {
            spriteRenderer.enabled = true;
            return;
        }
        
        spriteRenderer.enabled = display;
    }

    public string GetShopId()
    {
        return shopUpgradeId;
    }

    /// <summary>
    /// SetJustUpgraded sets this flag from outside, and OnStartOfShift reads it to decide whether
    /// to call FlickBlink.
    /// </summary>
    private bool justUpgraded;

    public void SetJustUpgraded(bool upgraded)
    {
        justUpgraded = upgraded;
    }

    /// <summary>
    /// upgrade is an index into AvailableUpgrades. A negative value does nothing, and the value
    /// must stay below the list's Count.
    /// </summary>
    public virtual void ApplyUpgradeLevel(int upgrade)
    {
        if (upgrade < 0)
            return;
        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = AvailableUpgrades[upgrade].inGameSprite;
            if (spriteRenderer.GetComponent<SimpleInstancedMaterialControl>() != null)
            {
                spriteRenderer.GetComponent<SimpleInstancedMaterialControl>().UpdateData();
            }
        }

        // Bonuses run last to first, with this object as the target.
        for (int x = AvailableUpgrades[upgrade].bonuses.Count - 1; x >= 0; --x)
        {
            AvailableUpgrades[upgrade].bonuses[x].ApplyToUpgradable(this);
        }

        // Each bonus then runs on every listed Station, and after that on every listed button.
        // Bonuses that only set a static field set the same value again.
        if (Upgradables.Count > 0)
        {
            for (int x = AvailableUpgrades[upgrade].bonuses.Count - 1; x >= 0; --x)
            {
                foreach(var upgradable in Upgradables)
                    AvailableUpgrades[upgrade].bonuses[x].ApplyToUpgradable(upgradable);
            }
        }
        if (ButtonUpgradables.Count > 0)
        {
            for (int x = AvailableUpgrades[upgrade].bonuses.Count - 1; x >= 0; --x)
            {
                foreach(var upgradable in ButtonUpgradables)
                    AvailableUpgrades[upgrade].bonuses[x].ApplyToUpgradable(upgradable);
            }
        }
    }

    public string GetIdentifier()
    {
        return name;
    }

    /// <summary>
    /// Logs an error when there are no upgrades, when an upgrade has no bonuses, or when a bonus
    /// entry is null.
    /// </summary>
    public override void SanityCheck()
    {
        base.SanityCheck();
        if (availableUpgrades.Count < 1)
            Debug.LogError($"BuyableObject ({this}) cannot be bought because it has no available upgrade.", this);
        foreach (var upgrade in availableUpgrades)
        {
            if (upgrade.bonuses.Count < 1)
                Debug.LogError($"ShopUpgrade '{upgrade.TitleLocalized}' does not provide any Bonus.");
            else
            {
                foreach (var bonus in upgrade.bonuses)
                    if (bonus == null)
                        Debug.LogError($"ShopUpgrade '{upgrade.TitleLocalized}' has an undefined (null) Bonus.");
            }
        }
        
    }

    /// <summary>
    /// The AnchorRef attribute on shopPriceTagPosition names this method as its icon function, and
    /// subclasses can override the name.
    /// </summary>
    public virtual string priceTagIcon()
    {
        return "priceTagIcon";
    }
    
    /// <summary>
    /// Particles pop at this transform only when the renderer exists and has a sprite assigned.
    /// </summary>
    protected void FlickBlink()
    {
        if (spriteRenderer != null && spriteRenderer.sprite != null)
        {
            VFXManager.Instance.PopUpgradedParticles(transform.position, Vector3.one);
        }
    }
}
