/*
 * Defines the base clickable station of the layout. It holds a material controller for visual
 * feedback such as highlight, blink and emission fade on hover, plus a hitbox, click sounds and
 * the shop upgrade data that decides which sprite, child objects and bonuses are active. A click
 * raises OnAnyGamebuttonClick, plays the click sound, then raises gameButtonClicked, and derived
 * buttons add their own behaviour around these steps. A negative upgrade level marks the button as
 * unavailable and hides its sprite on enable. The hero stands at the navmesh point among
 * heroPoints nearest to it, and work-state parameters must come from an override of
 * CreateStateParams.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Basic element of the layout. The Hero can operate it.
/// </summary>
public class GameButton : ELRENORMono, ICharacterDestination, IUpgradable
{
    /// <summary>
    /// Most visual methods route through this controller. Some check that it is assigned; the
    /// MaterialController wrappers, ErrorBlink, FlickBlink and ApplyUpgradeLevel use it directly,
    /// so they require it to be set.
    /// </summary>
    [Header("GameButton")]
    [ConditionalHideFunction("ConditionnalHideCompleteEditorMode", true)][SerializeField]
    protected SimpleInstancedMaterialControl materialControler;

    [ConditionalHideFunction("ConditionnalHideCompleteEditorMode", true)]
    public Pointable pointable;

    [ConditionalHideFunction("ConditionnalHideCompleteEditorMode", true)][SerializeField]
    protected AudioMixerGroup audioMixerGroup;

    public SFX onClickedSFX;
    public SFX onWorkFinishedSFX;


    /// <summary>
    /// Index into availableUpgrades. Negative means unavailable for gameplay and 0 is the base
    /// level. A value equal to the list count counts as fully upgraded: with 3 upgrades, level 3 is
    /// fully upgraded.
    /// </summary>
    [Space(5, order = 2), Header("Shop and upgrades", order = 3)]
    [ConditionalHideFunction("ConditionnalHideShopParameters", true)][SerializeField]
    protected int currentUpgradeLevel;

    [SerializeField]
    protected List<ShopUpgrade> availableUpgrades;

    [AnchorRef("ConditionnalHideShopParameters")]
    public AnchorReference shopOutlinePosition;

    [AnchorRef("ConditionnalHideShopParameters", iconNameFunction = "priceTagIcon")]
    public AnchorReference shopPriceTagPosition;

    [Tooltip("Position and orientation of the Hint when pointing this Gamebutton.")]
    [AnchorRef("ConditionnalHideHintPoint", iconNameFunction = "hintIcon", maxCount = 1)]
    public AnchorReference hintPoint;

    public bool           HideHint;
    [HideInInspector] public bool BlockedGreenMark;
    /// <summary>
    /// Written by SetJustUpgraded; this class only stores it, for derived buttons to read.
    /// </summary>
    protected               bool justUpgraded;

    //In Game
    [Space(5, order = 5), Header("Hero points", order = 6)][SerializeField]
    private string shopUpgradeId;

    [Tooltip("Positions the hero goes to when the player clics on the station.")]
    [AnchorRef("ConditionnalHideHeroPoint", iconNameFunction = "heroIcon", mustBeOnNavmesh = true)]
    public AnchorReference heroPoints;

    public override IEnumerator Init()
    {
        // A world-space canvas needs an event camera for pointer input, so the main camera is
        // assigned when none is set, before the base initialisation runs.
        Canvas parentCanvas = GetComponentInParent<Canvas>();
        if (parentCanvas != null)
        {
            if (parentCanvas.renderMode == RenderMode.WorldSpace && parentCanvas.worldCamera == null)
            {
                parentCanvas.worldCamera = PlaneProj.GetMainCamera();
            }
        }

        return base.Init();
    }

    protected virtual void OnEnable()
    {
        // Hides the sprite renderer when the upgrade level is negative and shows it otherwise.
        DisplayUpgradable(IsAvailableForGameplay());
        // An empty shop id falls back to the GameObject name, which GetShopId then returns.
        if (string.IsNullOrEmpty(shopUpgradeId))
        {
            shopUpgradeId = name;
        }

        // Only buttons that have shop upgrades report themselves to the Shop singleton on enable.
        if (availableUpgrades.Count > 0)
        {
            Shop.Instance.IsJustUpgraded(this);
        }
        
    }

    protected virtual void OnDisable()
    {
    }

    public List<ShopUpgrade> AvailableUpgrades
    {
        get { return availableUpgrades; }
        set { availableUpgrades = value; }
    }

    public int CurrentUpgradeLevel
    {
        get { return currentUpgradeLevel; }
        set { currentUpgradeLevel = value; }
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public SimpleInstancedMaterialControl GetMaterialControler()
    {
        return materialControler;
    }

    /// <summary>
    /// Reading gives the anchor's world position, while writing sets its screen offset, so a
    /// written value is not what is read back. ShopOutlinePosition behaves the same way.
    /// </summary>
    public Vector2 ShopPriceTagPosition
    {
        get { return shopPriceTagPosition.WorldPosition; }
        set { shopPriceTagPosition.ScreenOffset = value; }
    }

    public Vector2 ShopOutlinePosition
    {
        get { return shopOutlinePosition.WorldPosition; }
        set { shopOutlinePosition.ScreenOffset = value; }
    }

    public void DisplayUpgradable(bool display = true)
    {
        var s = GetSpriteRenderer();
        if (s)
            s.enabled = display;
    }

    public bool IsAvailableForGameplay()
    {
        return currentUpgradeLevel >= 0;
    }

    /// <summary>
    /// Applies one upgrade entry in this order: it swaps the in-game sprite, refreshes the material
    /// controller data, turns named descendants on and then off, and finally applies the bonuses.
    /// Negative levels are ignored, and any other value must be a valid index into
    /// AvailableUpgrades.
    /// </summary>
    public virtual void ApplyUpgradeLevel(int upgrade)
    {
        if (upgrade < 0) return;

        GetSpriteRenderer().sprite = AvailableUpgrades[upgrade].inGameSprite;
        GetMaterialControler().UpdateData();

        foreach (string child in AvailableUpgrades[upgrade].childrenToActivate)
        {
            // Each listed name must exist under this transform, because the transform found for it
            // is used without a null check.
            transformCached.FindRecursive(child).gameObject.SetActive(true);
        }

        foreach (string child in AvailableUpgrades[upgrade].childrenToDeactivate)
        {
            transformCached.FindRecursive(child).gameObject.SetActive(false);
        }

        // Bonuses are applied from last to first: with three bonuses, indices 2, 1 and 0 run in
        // that order.
        int i = AvailableUpgrades[upgrade].bonuses.Count;
        while (--i >= 0)
        {
            AvailableUpgrades[upgrade].bonuses[i].ApplyToUpgradable(this);
        }
    }

    /// <summary>
    /// Compares the level with the upgrade count: with 3 upgrades, levels 3 and above return true.
    /// </summary>
    public bool FullyUpgraded()
    {
        return CurrentUpgradeLevel >= AvailableUpgrades.Count;
    }

    public string GetIdentifier()
    {
        return name;
    }

    /// <summary>
    /// Level 0 is the base state, so only positive levels count as upgraded.
    /// </summary>
    public bool IsUpgraded()
    {
        return currentUpgradeLevel > 0;
    }

    public virtual void SetJustUpgraded(bool upgraded)
    {
        justUpgraded = upgraded;
    }

    public string GetShopId()
    {
        return shopUpgradeId;
    }

    /// <summary>
    /// Delegates to heroPoints, which picks the navmesh anchor nearest to the character.
    /// </summary>
    public virtual AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character)
    {
        return heroPoints.NearestNavmeshPoint(character);
    }

    public void CheckForMaterialsToControl()
    {
        if (materialControler)
            materialControler.CheckForMaterialsToControl();
    }

    public void MaterialControllerSetDefaultTintAndApply(Color color)
    {
        materialControler.SetDefaultTintAndApply(color);
    }

    public void MaterialControlerShowObject()
    {
        materialControler.ShowObject();
    }

    public void MaterialControlerSetObjectVisibility(bool show)
    {
        materialControler.SetObjectVisibility(show);
    }

    public virtual void ErrorBlink()
    {
        materialControler.ErrorBlink();
    }

    public virtual void FlickBlink()
    {
        materialControler.FlickBlink();
    }

    /// <summary>
    /// Static helpers that accept a missing controller. The hover handlers use them to fade
    /// emission in and out.
    /// </summary>
    protected static void FadeIn(SimpleInstancedMaterialControl controller)
    {
        if (controller)
        {
            controller.FadeInEmission();
        }
    }
    
    protected static void FadeOut(SimpleInstancedMaterialControl controller)
    {
        if (controller)
        {
            controller.FadeOutEmission();
        }
    }

    public virtual void Highlight()
    {
        if (materialControler)
        {
            materialControler.HighlightBlink();
        }
    }
    public virtual void StopHighlight()
    {
        if (materialControler)
        {
            materialControler.StopHighlightBlink();
        }
    }

    public virtual Sprite GetSprite()
    {
        if (!materialControler) return null;
        return materialControler.GetSprite();
    }

    public SpriteRenderer GetSpriteRenderer()
    {
        if (!materialControler) return null;
        return materialControler.GetSpriteRenderer();
    }

    public virtual void OnPointerEnter()
    {
        FadeIn(materialControler);
    }

    public virtual void OnPointerExit()
    {
        FadeOut(materialControler);
    }

    /// <summary>
    /// OnAnyGamebuttonClick is raised before the click sound and gameButtonClicked after it. An
    /// override that skips this base call has to raise both events itself, as ProductMinigameButton
    /// does.
    /// </summary>
    public virtual void OnClicked()
    {
        ELRENOR.GameEventSystem.Events.OnAnyGamebuttonClick.Invoke(this);
        OnClickedSFX();
        
        ELRENOR.GameEventSystem.Events.gameButtonClicked.Invoke(this);
    }
        
    /// <summary>
    /// Empty press and release hooks; ItemButton overrides them to scale the button.
    /// </summary>
    [UsedImplicitly]
    public virtual void OnPointerPressed()
    {
    }
        
    [UsedImplicitly]
    public virtual void OnPointerReleased()
    {
    }

    /// <summary>
    /// Plays onClickedSFX through this button's mixer group. ItemButton replaces it with a no-stock
    /// sound when the item is unavailable.
    /// </summary>
    protected virtual void OnClickedSFX()
    {
        SFXSingletonPlayer.StaticPlay(onClickedSFX, audioMixerGroup);
    }

    /// <summary>
    /// Turns the Pointable hitbox on or off, and does nothing when none is assigned.
    /// </summary>
    protected virtual void EnableHitbox(bool enabled)
    {
        if (pointable)
        {
            pointable.enabled = enabled;
        }
    }

    /// <summary>
    /// The base version logs an error and returns null, so every button type the hero works on
    /// overrides it to build its work-state parameters.
    /// </summary>
    public virtual BaseParam[] CreateStateParams()
    {
        Debug.LogError("State Param wasn't implemented for this type of button");
        return null;
    }

    /// <summary>
    /// Allows work by default. Derived buttons narrow this by stock, inventory room or restock
    /// need.
    /// </summary>
    public virtual bool CanHeroWorkOnButton(Hero hero)
    {
        return true;
    }

    /// <summary>
    /// Explicit interface member that returns the Unity object name.
    /// </summary>
    string ICharacterDestination.name => name;
}
