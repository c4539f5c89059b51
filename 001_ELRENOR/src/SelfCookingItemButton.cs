/*
 * Cooks an item on this station. A CookingItem raises cookingItemReady, and OnCookingItemReady
 * picks the entry whose input product matches, flies a sprite here and starts the SelfCooking
 * coroutine. FinishSelfCooking raises the quantity and shows the button. With decays set, the item
 * can be taken only for readyDuration and then spoils. A click while ready reserves an inventory
 * slot and stops the coroutine. OnWorkFinished then executes the loot or restock result and
 * consumes one item.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;

public class SelfCookingItemButton : ItemButtonWithResult 
{	
	public enum eCookingResult { restock, loot }

	public eCookingResult resultType = eCookingResult.loot;

    [ELRENOR.ConditionalHideFunction("ResultIsLoot")]
	public CookingToLoot[] cookingToLootItems;
    public virtual bool ResultIsLoot()
    {
        return resultType == eCookingResult.loot;
    }

    [ELRENOR.ConditionalHideFunction("ResultIsRestock")]
    public CookingToRestock[] cookingToRestockItems;
    public virtual bool ResultIsRestock()
    {
        return resultType == eCookingResult.restock;
    }

    /// <summary>
    /// Durations on this button are in milliseconds. transitionDuration and transitionUpFactor go
    /// to MoveTransform for the flight in from the cooker.
    /// </summary>
    [Space(6)]
    [Tooltip("Time it takes for the item to transit between the Cooker and this Button (in milliseconds).")]
    public int transitionDuration = 200;
	[Tooltip("How much the object should move up when transitioning to its final position")]
	public float transitionUpFactor = 1f;
	[Tooltip("Time it takes for the item to self cook when arrived at this Button (in milliseconds).")]
	public int selfCookingDuration = 1500;
  
    [Tooltip("Wether the product decays or not if the player doesn't stop the timer in time")]
    public bool decays = false;
    [Tooltip("Position of the decay clock.")]
	[AnchorRef("ConditionnalHideClockPoint", iconNameFunction = "clockIcon", maxCount = 1)]
    public AnchorReference clockPoint;

    public virtual bool ConditionnalHideClockPoint()
    {
        return decays;
    }
    public virtual string clockIcon()
    {
        return "clockIcon";
    }

    /// <summary>
    /// Read only when decays is set: how long the cooked item can be taken, then how long it stays
    /// decayed before the station resets.
    /// </summary>
    [ELRENOR.ConditionalHide("decays")]
    public int readyDuration = 3000; 
    [ELRENOR.ConditionalHide("decays")]
    public int decayDuration = 1500; 

    [SerializeField] private SFX CookingSFX, SpoiledSFX, ReadySFX;
    
    [SerializeField] private bool alwaysVisible;

	[SerializeField] private TimerPreparaition timerPrefab;
	[SerializeField] private RectTransform timerCanvas;

	/// <summary>
	/// In the shown flow, at most one of isCooking, isReady and isDecayed is true at a time.
	/// CanCook needs all three false.
	/// </summary>
	protected Animator myAnimator;
	protected bool isCooking = false;
    protected bool isDecayed = false;
    protected bool isReady = false;
    private Sprite initialSprite;
    
    private TimerPreparaition workClock;

    /// <summary>
    /// Returns the loot only in loot mode with a loot process active. In restock mode, or before
    /// any cook, it is null.
    /// </summary>
    public override ServiceResult result
    {
        get
        {
            if (resultType == eCookingResult.loot && currentCookingProcess is CookingToLoot)
            {
                return (currentCookingProcess as CookingToLoot).loot;
            }
            return null;
        }
    }

	/// <summary>
	/// Set between miniGameStarted and miniGameFinished. Timed waits keep running while frozen;
	/// only the checks after each wait hold the coroutine. A 1500 ms cook whose mini-game opens at
	/// 500 ms and closes at 3000 ms therefore finishes at about 3000 ms.
	/// </summary>
	private bool frozen;

	/// <summary>
	/// Links an input CookingItem to a result. SetParentButton and SetLootOrigin prepare that
	/// result before OnWorkFinished executes it.
	/// </summary>
	[System.Serializable]
	public abstract class CookingProcess
	{
		public CookingItem cookingItem;
		public Sprite overrideTransitionSprite;
		public abstract void SetLootOrigin(LootObject.eLootOrigin origin);
		public abstract void SetParentButton(ItemButton parentButton);
		public abstract ServiceResult GetResult();
	}
	[System.Serializable]
	public class CookingToRestock : CookingProcess
	{
		public Restock restock;

		public override void SetLootOrigin(LootObject.eLootOrigin origin)
		{
			// Nothing to do for restock!
		}

		public override void SetParentButton(ItemButton parentButton)
		{
			restock.parentButton = parentButton;
		}

		public override ServiceResult GetResult()
		{
			return restock;
		}
	}
	[System.Serializable]
	public class CookingToLoot : CookingProcess
	{
		public LootObject loot;

		public override void SetLootOrigin(LootObject.eLootOrigin origin)
		{
			loot.origin = origin;
		}

		public override void SetParentButton(ItemButton parentButton)
		{
			loot.parentButton = parentButton;
		}
		public override ServiceResult GetResult()
		{
			return loot;
		}
	}

	private CookingProcess currentCookingProcess;

    /// <summary>
    /// Caches the animator and the starting sprite, which is restored on consume and after decay. A
    /// SpriteRenderer on this GameObject is expected.
    /// </summary>
    protected void Awake()
    {
		myAnimator = GetComponent<Animator>();
		initialSprite = gameObject.GetComponent<SpriteRenderer>().sprite;
	}

	/// <summary>
	/// Every enable starts idle. Listeners are added inside the event context, so
	/// UnregisterFromAllEvents in OnDisable removes them.
	/// </summary>
	protected override void OnEnable()
    {
		isCooking = false;
        isDecayed = false;
        isReady = false ;
		using(GameEventSystem.Context(this)) 
		{
			var myEvents = GameEventSystem.Events;
			// Register for Cooking SFOs being finished and launched:
			myEvents.cookingItemReady.AddListener(OnCookingItemReady);
			myEvents.miniGameStarted.AddListener(PauseAnimator);
		    myEvents.miniGameFinished.AddListener(ResumeAnimator);
		}
	    // With no stock, or a starting quantity under 1, the button starts hidden and unclickable
	    // until a cook finishes.
	    if(!hasStock || this.initialQuantity < 1) 
        {
			ShowButton(false);
		}
		base.OnEnable();
	}
	protected override void OnDisable()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	public void PauseAnimator(MiniGame mg)
	{
		myAnimator.enabled = false;
		frozen = true;
	}
	public void ResumeAnimator(MiniGame mg)
	{
		myAnimator.enabled = true;
		frozen = false;
	}
    /// <summary>
    /// Only a ready item can be taken. With a full inventory the hero makes a fake mistake and
    /// nothing else changes.
    /// </summary>
    public override void OnClicked()
    {
        if (this.isCooking || isDecayed) return;
        if (!isReady) return;

        if (!IsAvailable()) return;
        if (Hero.Instance.Inventory.IsFull())
        {
            Hero.Instance.FakeMistake();
            return;
        }
        
        base.OnClicked();
        
        GameEventSystem.Events.selfCookingItemButtonPressed.Invoke(this);

        workClock.ForceClose();

        myAnimator.enabled = false;
        pointable.enabled = false;

        MaterialControlerSetObjectVisibility(false);

        // Reserves a slot for the loot product now. CanHeroWorkOnButton later accepts this
        // reservation even when the inventory is full.
        if (resultType == eCookingResult.loot)
			Hero.Instance.Inventory.ReserveSlot(new Inventory.ProductReservation((currentCookingProcess as CookingToLoot).loot.product));

        // Stops the SelfCooking coroutine, so an item that has been taken can no longer decay.
        StopAllCoroutines();
        isReady = false;
    }

	public override ELRENOR.Core.BaseParam[] CreateStateParams()
	{			
		var param = new WorkStateParam<SelfCookingItemButton>(this);
		param.timedAnimation = workAnimation;
		return new ELRENOR.Core.BaseParam[]{param};
	}

	private CookingToLoot CookingToLootForItem(LootObject cookingItem)
	{
		return cookingToLootItems.FirstOrDefault(aCookToLoot => aCookToLoot.cookingItem.product == cookingItem.product);
	}
	private CookingToRestock CookinToRestockForItem(LootObject cookingItem)
	{
		return cookingToRestockItems.FirstOrDefault(aCookToRestock => aCookToRestock.cookingItem.product == cookingItem.product);
	}
    
	/// <summary>
	/// Runs for every cookingItemReady event. Items with no matching entry for the current mode are
	/// ignored. A match that arrives while the station is cooking, ready or decayed counts as a
	/// hero mistake.
	/// </summary>
	protected void OnCookingItemReady(LootObject cookingItem)
	{
		CookingProcess cookingProcess = null;
		if (resultType == eCookingResult.loot)
			cookingProcess = CookingToLootForItem(cookingItem);
		if (resultType == eCookingResult.restock)
			cookingProcess = CookinToRestockForItem(cookingItem);
		
		if (cookingProcess == null)
			return;
		 
		if (!CanCook()) {
			GameEventSystem.Events.heroMistake.Invoke( this );
			return;
		}
		SFXSingletonPlayer.StaticPlay(CookingSFX, ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);

		currentCookingProcess = cookingProcess;
		isCooking = true;

		ShowButton(false);
		// Start the arriving animation (the item registered as cooking is transitioned from the Cooker to this Button):
		GameObject transitionObject = new GameObject("Cooking Item", typeof(SpriteRenderer));
		// The flight sprite is overrideTransitionSprite when set, otherwise the input product's
		// sprite. It flies from the button that raised the item to this one and is destroyed on
		// arrival, just before cooking starts.
		Sprite theSprite = currentCookingProcess.overrideTransitionSprite == null ? currentCookingProcess.cookingItem.product.sprite : currentCookingProcess.overrideTransitionSprite;
		transitionObject.GetComponent<SpriteRenderer>().sprite = theSprite;
		AutoSingleton<MoveTransformWithCMR>.Instance.MoveTransform(transitionObject.transform, cookingItem.parentButton.transform.position, this.transform.position, transitionDuration, transitionUpFactor, () => 
		{
			// After the item has arrived, start self cooking:
			Destroy(transitionObject);
			StartSelfCooking();
		});
    }
    
    protected void StartSelfCooking()
    {
		// Show the cooking item:
		isCooking = true;
		MaterialControlerShowObject();
		StartCoroutine( SelfCooking() );
    }

    /// <summary>
    /// Each cook creates a new timer with the cook and ready times and a decay time of 0. A
    /// selfCookingDuration of 0 or less skips the animation and the wait, so the item is ready at
    /// once; 1500 ms waits 1.5 s.
    /// </summary>
    protected System.Collections.IEnumerator SelfCooking()
    {
		InitTimer(selfCookingDuration,readyDuration, 0); 

		if (selfCookingDuration > 0)
		{
			// Start the cooking animation (the item is currently cocking):
			if (myAnimator)
			{
				myAnimator.enabled = true;
				myAnimator.Rebind();
				myAnimator.SetTrigger("cooking");
			}
			// Wait for the cooking duration to elapse:
			yield return new WaitForSeconds(selfCookingDuration/1000f);
			
			while (frozen)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		
		FinishSelfCooking();

        // Without decays the coroutine ends here, and the item stays ready until it is taken.
        if (decays)
        {

            isCooking = false;
            isReady = true;
            SFXSingletonPlayer.StaticPlay(ReadySFX, ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
            yield return new WaitForMilliseconds(readyDuration);

            while (frozen)
            {
                yield return new WaitForEndOfFrame();
            }

            // After readyDuration the item can't be clicked. After decayDuration more, loot mode
            // raises decay with this button as parent, and the station resets to idle with its
            // starting sprite. The spoiled sound plays 500 ms later.
            pointable.enabled = false;
            isReady = false;
            isDecayed = true;

            yield return new WaitForMilliseconds(decayDuration);
            while (frozen)
            {
                yield return new WaitForEndOfFrame();
            }

            if (currentCookingProcess is CookingToLoot && resultType == eCookingResult.loot)
            {
                var lootProcess = (currentCookingProcess as CookingToLoot).loot;
                lootProcess.parentButton = this;
                GameEventSystem.Events.decay.Invoke(lootProcess);
            }

            gameObject.GetComponent<SpriteRenderer>().sprite = initialSprite;
            isReady = isCooking = isDecayed = false;

            yield return new WaitForMilliseconds(500);

            SFXSingletonPlayer.StaticPlay(SpoiledSFX, ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
        }
    }

    /// <summary>
    /// Instantiates a fresh timer under timerCanvas, stamped with the current level time. OnClicked
    /// closes it.
    /// </summary>
    private void InitTimer(int duration, int rdyDuration, int dcayDuration)
    {
        workClock = Instantiate(timerPrefab, timerCanvas);
        workClock.StartTime = LevelScheduler.levelTime;
        workClock.CookingDuration = duration;
        workClock.ReadyDuration = rdyDuration;
        workClock.DecayDuration = dcayDuration;
        workClock.DontDestroyParent = true;
    }

    /// <summary>
    /// With stock the count grows by one, so 2 becomes 3. Without stock it is set to 1, so at most
    /// one item waits.
    /// </summary>
    protected void FinishSelfCooking ()
    {
		if(hasStock)
			CurrentQuantity ++;
		else
			CurrentQuantity = 1;

		ShowButton(true);
		isCooking = false;
        isReady = true;
	}

	/// <summary>
	/// Reacts only to work finished on this button with an item left. The result gets this button
	/// as parent and productButton as origin before it executes, and then one item is consumed.
	/// </summary>
	protected override void OnWorkFinished(GameButton theItemButton)
	{
		if (theItemButton != this) 
		{
			return;
		}
		if (IsAvailable() == false) 
		{
			return;
		}
		// After the self cooking is finished, the player may take the item out of the Cooker, and bring it to his Table:
		if (currentCookingProcess != null)
		{
			SFXSingletonPlayer.StaticPlay(onWorkFinishedSFX, ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
			
			// Finalize the process, to ready a Loot or Restock:
			currentCookingProcess.SetParentButton(this);
			currentCookingProcess.SetLootOrigin(LootObject.eLootOrigin.productButton);
			currentCookingProcess.GetResult().Execute();
		}
		myAnimator.SetTrigger("reset");
			
		ConsumeItem();
	}

	public override bool IsAvailable()
	{
		return CurrentQuantity > 0;
	}

	/// <summary>
	/// Mirrors FinishSelfCooking: with stock one item is taken off, without stock the count drops
	/// to 0. Reaching 0 restores the starting sprite and fires the took trigger.
	/// </summary>
	public override void ConsumeItem()
    {
		if (hasStock)
			CurrentQuantity --;
		else
			CurrentQuantity = 0;

		if (IsAvailable() == false)
		{
			gameObject.GetComponent<SpriteRenderer>().sprite = initialSprite;
			myAnimator.SetTrigger ("took");
		}
    }
    
	protected void ShowButton(bool show)
    {
        EnableHitbox(show);
		if (!alwaysVisible)
		{
			MaterialControlerSetObjectVisibility(show);
		}
    }

    public bool CanCook()
    {
        return !(this.isCooking || isDecayed || isReady);
    }

	/// <summary>
	/// Restock mode allows work whenever an item is available. Loot mode allows it when the hero
	/// holds a reservation for the product; otherwise it needs inventory room, and raises
	/// inventoryFull when there is none.
	/// </summary>
	public override bool CanHeroWorkOnButton(Hero hero)
	{
		if (IsAvailable() == false)
			return false;
		if (resultType == eCookingResult.loot)
		{					
			if ((currentCookingProcess is CookingToLoot) && hero.Inventory.ContainsReservationFor((currentCookingProcess as CookingToLoot).loot.product))
				return true;

            var inventoryIsFull = hero.Inventory.IsFull();
            if((currentCookingProcess is CookingToLoot) && inventoryIsFull)
            {
                GameEventSystem.Events.inventoryFull.Invoke( (currentCookingProcess as CookingToLoot).loot.product );
            }
            return inventoryIsFull == false;
		}
		return true;
	}

	public void ChangeSpriteToCookingItem()
	{
		materialControler.GetSpriteRenderer().sprite = currentCookingProcess.cookingItem.product.sprite;
	}
	/// <summary>
	/// Looks up the loot entry for the current input product and shows that loot's sprite, so a
	/// matching entry must exist in cookingToLootItems.
	/// </summary>
	public void ChangeSpriteToCookedItem()
	{
		materialControler.GetSpriteRenderer().sprite = CookingToLootForItem(currentCookingProcess.cookingItem).loot.product.sprite;
	}
}
/// <summary>
/// Executing a CookingItem raises cookingItemReady with the item itself. Its parentButton is where
/// the flight sprite starts.
/// </summary>
[System.Serializable]
public class CookingItem : LootObject
{
	public override void Execute()
	{
		GameEventSystem.Events.cookingItemReady.Invoke(this);	
	}
}
