/*
 * An abstract button with an optional stock that tracks two counts, both clamped to
 * 0..maxQuantity: the current quantity shown in the stock text, and a predicted quantity that
 * PreConsumeItem lowers when work is planned. On enable it takes its max and initial quantities
 * from the last matching completed-level entry, sets the stock, and subscribes to work, intro,
 * outro and restock events under this button's context; OnDisable removes them with
 * UnregisterFromAllEvents. A matching restock sends a ghost sprite from the restock button to this
 * one, and the units are added only when the ghost arrives. Press, hover and release scale the
 * button unless NoTransformScale is set.
 */
using UnityEngine;
using ELRENOR;
using ELRENOR.Core;

/// <summary>
/// ItemButtons are buttons which may have a stock.
/// Derived classes are ProductButton, IngredientButton and RestockButton.
/// </summary>
public abstract class ItemButton : ServiceButton
{
    public bool hasStock;
    public bool Delivery;
    public bool NoTransformScale;

    [ConditionalHide("hasStock", true)]
    public int                     initialQuantity;

    [ConditionalHide("hasStock", true)]
    public int maxQuantity;

    [ConditionalHide("hasStock", true)]
    public int restockByMinigameQuantity;

    [ConditionalHide("hasStock", true)]
    public MaxQuantityInfo[] maxQuantityInfos;

    int _currentQuantity;

    int _predictedQuantity;

    private SpriteRenderer stockBg;

    [UnityEngine.Serialization.FormerlySerializedAs("workDuration")]
    public TimedAnimation workAnimation;

    [ConditionalHide("hasStock", true)]
    public SpriteRenderer stockRenderer;

    public TMPro.TextMeshPro stockText;

    public int CurrentQuantity
    {
        get { return _currentQuantity; }
        // Raising the quantity also raises the prediction to the same value, while lowering it
        // leaves the prediction as it is. The stored value is clamped: with maxQuantity 5, setting
        // 7 stores 5 and setting -2 stores 0. The stock text and OnQuantityChange run on every
        // assignment, even an unchanged one.
        set
        {
            if (value > _currentQuantity)
                predictedQuantity = value;

            _currentQuantity = value;

            if (_currentQuantity < 0)
            {
                _currentQuantity = 0;
            }
            else if (_currentQuantity > maxQuantity)
            {
                _currentQuantity = maxQuantity;
            }

            if (stockText != null)
            {
                stockText.text = _currentQuantity.ToString();
            }

            OnQuantityChange(this);
        }
    }

    protected virtual void OnQuantityChange(ItemButton itemButton)
    {
    }

    protected void SetProductTransparency()
    {
        if (!hasStock)
        {
            return;
        }

        // An empty stock is drawn half transparent: a quantity of 0 gives alpha 0.5, and anything
        // above gives full opacity.
        float alpha = CurrentQuantity <= 0 ? 0.5f : 1;

        materialControler.SetTint(new Color(1, 1, 1, alpha));
    }

    public int predictedQuantity
    {
        get { return _predictedQuantity; }
        set
        {
            _predictedQuantity = value;

            if (_predictedQuantity < 0)
            {
                _predictedQuantity = 0;
            }
            else if (_predictedQuantity > maxQuantity)
            {
                _predictedQuantity = maxQuantity;
            }
        }
    }

    protected override void OnEnable()
    {
        // InitMaxQuantity runs before CurrentQuantity is set, so the initial value is clamped
        // against the level-adjusted maximum.
        using (GameEventSystem.Context(this))
        {
            InitMaxQuantity();

            var events = GameEventSystem.Events;
            events.workFinished.AddListener(OnWorkFinished);

            CurrentQuantity = initialQuantity;

            events.introStarted.AddListener(HideStock);
            events.introFinished.AddListener(ShowStock);
            events.outroStarted.AddListener(HideStock);

            // Only stocked buttons listen to restock events.
            if (hasStock)
            {
                events.restock.AddListener(OnRestock);
            }
         
            if (stockText)
            {
                // Puts the stock text one sorting order above the SpriteRenderer on its parent, so
                // the number draws over its background.
                stockText.sortingOrder = GetStockTextSpriteRenderer().sortingOrder + 1;
            }
        }

        base.OnEnable();
    }

    public void SetStock(bool show)
    {
        if (stockRenderer)
        {
            stockRenderer.gameObject.SetActive(show);
        }
        if (stockText)
        {
            stockText.gameObject.SetActive(show);
            stockText.transform.parent.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// When the event reports that it started and an in-game cinematic is running, the stock stays
    /// visible.
    /// </summary>
    public void HideStock(bool started)
    {
        if (started && CineDirectorController.Instance.inGameCine)
        {
            return;
        }
        SetStock(false);
    }

    public void ShowStock()
    {
        SetStock(true);
    }

    /// <summary>
    /// Walks every entry in order and keeps overwriting, so the last entry whose balancing has a
    /// recorded level result wins. With no match, the inspector values stay.
    /// </summary>
    private void InitMaxQuantity()
    {
        if (maxQuantityInfos == null) return;
        if (maxQuantityInfos.Length <= 0) return;

        for (int i = 0; i < maxQuantityInfos.Length; i++)
        {
            if (ScoreSystem.HasLevelResult(maxQuantityInfos[i].AfterCompletedBalancing))
            {
                maxQuantity = maxQuantityInfos[i].MaxQuantity;
                initialQuantity = maxQuantityInfos[i].InitialQuantity;
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    /// <summary>
    /// Always unavailable while the hero is busy. Otherwise a stockless button is available, and a
    /// stocked one needs at least one unit.
    /// </summary>
    public virtual bool IsAvailable()
    {
        if (Hero.Instance.Buzy)
        {
            return false;
        }

        return hasStock ? CurrentQuantity > 0 : true;
    }

    /// <summary>
    /// Removes one unit if any is left, then tints the button white or with the not-available
    /// colour depending on what remains. The consumeItem event is raised even for stockless buttons
    /// and when the stock was already empty.
    /// </summary>
    public virtual void ConsumeItem()
    {
        if (hasStock)
        {
            if (CurrentQuantity > 0)
            {
                --CurrentQuantity;
            }

            MaterialControllerSetDefaultTintAndApply(
            CurrentQuantity > 0
                ? Color.white
                : ScriptableObjectSingleton<GameParameters>.Instance.productButtonNotAvailableColor);
            
        }
        GameEventSystem.Events.consumeItem.Invoke(this);
    }

    /// <summary>
    /// Checks the predicted stock rather than the current one, so planned but unfinished work
    /// already counts against availability.
    /// </summary>
    public virtual bool WillBeAvailable()
    {
        return hasStock ? predictedQuantity > 0 : true;
    }

    /// <summary>
    /// Takes one unit from the predicted stock, except when the hero's inventory is full, so a pick
    /// that cannot be carried leaves the prediction unchanged.
    /// </summary>
    public virtual void PreConsumeItem()
    {
        if (hasStock && predictedQuantity > 0)
        {
            if (Hero.Instance.Inventory.IsFull())
                return;
            
            --predictedQuantity;
        }
    }

    /// <summary>
    /// Adds stock once a minigame has finished.
    /// </summary>
    public void RestockAfterMinigameFinished(int quantity)
    {
        // The setter clamps, so any quantity above maxQuantity is dropped.
        CurrentQuantity += quantity;
        SetProductTransparency();
        materialControler.FlickBlink();
    }

    public void CheckMaterialForQuantity()
    {
        MaterialControllerSetDefaultTintAndApply(
            CurrentQuantity > 0
                ? Color.white
                : ScriptableObjectSingleton<GameParameters>.Instance.productButtonNotAvailableColor);
    }

    protected virtual void OnWorkFinished(GameButton theItemButton)
    {
    }

    /// <summary>
    /// Returns without effect when the button has no stock, the restock is null, this button is not
    /// one of its targets, or the stock is already full. Otherwise the units are added later, when
    /// the ghost arrives.
    /// </summary>
    public virtual void OnRestock(Restock restock)
    {
        if (!hasStock)
        {
            return;
        }

        if (restock == null)
        {
            return;
        }

        if (!restock.ContainsItem(this))
        {
            return;
        }

        if (CurrentQuantity >= maxQuantity)
        {
            return;
        }
        
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.flyingProductSFX, audioMixerGroup);
        
        var ghost = new GameObject("Restock Ghost", typeof(SpriteRenderer));
        var ghostSpriteRenderer = ghost.GetComponent<SpriteRenderer>();
        Color spriteColor = Color.white;
        // White and 500 milliseconds are used unless the restock comes from a RestockButton, whose
        // own colour and duration then apply.
        int movingSpriteTransitionDuration = 500;
        var rb = restock.parentButton as RestockButton;

        if (rb)
        {
            spriteColor = rb.movingSpriteColor;
            movingSpriteTransitionDuration = rb.movingSpriteTransitionDuration;
        }

        ghostSpriteRenderer.color = spriteColor;
        ghostSpriteRenderer.sprite = GetSprite();
        // Sorting order 600 draws the ghost above renderers with lower orders.
        ghostSpriteRenderer.sortingOrder = 600;
        // Copied into a local so the arrival callback uses the quantity as it was when the restock
        // fired, even if restock.quantity changes afterwards.
        int quantity = restock.quantity;
        AutoSingleton<MoveTransformWithCMR>.Instance.MoveTransform(
            ghost.transform,
            restock.parentButton.transform.position,
            transform.position,
            movingSpriteTransitionDuration,
            1f,
            OnObjectArrived: () => { OnRestockGhostArrivedOnButton(ghost, quantity); }
        );
    }

    /// <summary>
    /// Reports only the units actually added after clamping: with 4 of a max of 5 and a restock of
    /// 3, the stock becomes 5 and restockCount reports 1. Nothing is reported when the stock was
    /// already full, and the ghost is destroyed in every case.
    /// </summary>
    private void OnRestockGhostArrivedOnButton(GameObject restockGhost, int quantity)
    {
        int originalQuantity = CurrentQuantity;
        CurrentQuantity += quantity;
        quantity = CurrentQuantity - originalQuantity;

        if (quantity > 0)
        {
            GameEventSystem.Events.restockCount.Invoke(new ItemButtonRestock { button = this, count = quantity });
        }

        if (CurrentQuantity > 0)
        {
            MaterialControllerSetDefaultTintAndApply(Color.white);
        }

        Object.Destroy(restockGhost);
    }

    /// <summary>
    /// While the pointer is still pressed, entering brings back the pressed scale and leaving
    /// resets it, so the scale follows the pointer during a drag.
    /// </summary>
    public override void OnPointerEnter()
    {
        base.OnPointerEnter();
        if (pointable.isPressed && !NoTransformScale)
        {
            transformCached.localScale = ScriptableObjectSingleton<GameParameters>.Instance.itemButtonScaleOnPressed;
        }
    }

    public override void OnPointerExit()
    {
        base.OnPointerExit();
        if (pointable.isPressed && !NoTransformScale)
        {
            transformCached.localScale = Vector3.one;
        }
    }

    public override void OnPointerPressed()
    {
        base.OnPointerPressed();
        if (!NoTransformScale)
        {
            transformCached.localScale = ScriptableObjectSingleton<GameParameters>.Instance.itemButtonScaleOnPressed;
        }
    }

    public override void OnPointerReleased()
    {
        base.OnPointerReleased();
        if (!NoTransformScale)
        {
            transformCached.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Plays noStockSFX instead of the click sound whenever IsAvailable is false, including when
    /// the hero is busy.
    /// </summary>
    protected override void OnClickedSFX()
    {
        if (IsAvailable())
        {
            SFXSingletonPlayer.StaticPlay(onClickedSFX, audioMixerGroup);
            return;
        }

        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.noStockSFX, audioMixerGroup);
    }

    /// <summary>
    /// Flags stocked buttons whose max quantity is below 1, since the clamp would keep their stock
    /// at 0.
    /// </summary>
    public override void SanityCheck()
    {
        base.SanityCheck();
        if (hasStock && maxQuantity < 1)
        {
            Debug.LogError($"ItemButton {name} is supposed to have stock but has no max quantity.");
        }
    }

    /// <summary>
    /// Requires stockText to sit under a parent that has a SpriteRenderer.
    /// </summary>
    private SpriteRenderer GetStockTextSpriteRenderer()
    {
        return stockText.transform.parent.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Per-level stock settings read by InitMaxQuantity, which applies them when the given
    /// balancing has a completed result.
    /// </summary>
    [System.Serializable]
    public struct MaxQuantityInfo
    {
        public LevelBalancing AfterCompletedBalancing;
        public int MaxQuantity;
        public int InitialQuantity;
    }
}
