/*
 * Drives the single player hero by turning clicks on items, stations, service balloons and
 * objectives into queued destinations and state parameters, which a state machine then works
 * through in order. Init builds that machine and the queue, so it must run before Tick or any
 * click handler. Tick switches to the head of the queue whenever the current state can be
 * interrupted. OnActionFinished drops the finished head and starts the next entry, and a mistake
 * drops the head and clears progress. Alongside this it keeps a per-level inventory, a service
 * chain counter, a cinematic speed override and optional green checkmarks on pending targets.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using UnityEngine.Events;
using ELRENOR;
using ELRENOR.Core;
using Prime31.StateKit;
using System;

[CharacterWizard("Character_", "Hero")]
public class Hero : CharacterBehaviour
{
	/// <summary>
	/// Pairs a button with one spawned checkmark object; a button may appear in several entries
	/// when it is clicked more than once.
	/// </summary>
	public class GreenCheckMarkData
	{
		public GameButton Button;
		public GameObject GreenCheckMarks;
	};

	/// <summary>
	/// Assigned only by the first Hero to run Awake; a later instance leaves it unchanged and is
	/// not destroyed.
	/// </summary>
	private static Hero _Instance;
	public static Hero Instance { get { return _Instance; } }

	private            Inventory _inventory;
	public  Inventory  Inventory { get { return _inventory; } }

	/// <summary>
	/// While true, every click handler below returns at once, so no new destinations or states are
	/// queued.
	/// </summary>
	internal bool Buzy = false;
	public bool aCustomerIsSelected;
	/// <summary>
	/// Reset to zero by mistakes and loot; raised through IncreaseServiceChainCombo.
	/// </summary>
	protected int serviceChainCombo = 0;

	public List<GreenCheckMarkData> greenManeksList = new List<GreenCheckMarkData>();

	private bool greenMarkEnabled = false;

	/// <summary>
	/// Static, so it is shared by every Hero and persists across levels; it scales the base speed
	/// outside cinematics.
	/// </summary>
	public static float speedBonus = 1f;
    /// <summary>
    /// Negative means unset; only a positive speed passed to CinematicMoveTo overwrites it, and it
    /// then stays until another positive value replaces it.
    /// </summary>
    private float cineSpeed = -1; 
    public override float Speed
    {
        get
        {
            // During a cinematic with a set override, the override is returned unscaled, e.g. base
            // 2, bonus 1.5 gives 3 normally, but a cineSpeed of 4 gives exactly 4.
            if ((LevelScheduler.Instance.IsPlayingCinematic())
                && (cineSpeed > 0))
                return cineSpeed;
            return base.Speed * speedBonus;
        }
    }


    //-----------------------------------------------------------------------------------
    protected void Awake()
	{
		// Returning here also skips the field resets below, so a second Hero keeps its serialized
		// values.
		if (Instance != null)
		{
			return;
		}

		_Instance              = this;

		aCustomerIsSelected    = false;
		serviceChainCombo      = 0;
	}

	/// <summary>
	/// Does nothing unless marks are enabled for the level and the button allows them.
	/// </summary>
	private void CreateGreenMarkForGameButton(GameButton button)
	{
		if (greenMarkEnabled == false)
		{
			return;
		}

		if (button.BlockedGreenMark)
		{
			return;
		}

		GameObject greenMark = Object.Instantiate(GameParameters.Instance.GreenCheckmarkPrefab, button.transform);

		int count = 0;

		if (greenManeksList.Any(x => x.Button == button))
		{
			count = greenManeksList.Count(x => x.Button == button);
		}

		// Stacks each extra mark 0.15 units lower per existing mark on the same button, e.g. two
		// earlier marks give an offset of -0.3, and forces world z to 0.
		greenMark.transform.position = new Vector3(greenMark.transform.position.x, greenMark.transform.position.y + (count*-0.15f), 0);

		greenManeksList.Add(new GreenCheckMarkData {Button = button, GreenCheckMarks = greenMark});
		// Only the first mark on a button stays visible; later ones are kept in the list but
		// hidden.
		if (count > 0)
		{
			greenMark.gameObject.SetActive(false);
		}
	}

	private void CreateGreenMarkForCustomer(Customer customer)
	{
		if (greenMarkEnabled == false || customer == null)
		{
			return;
		}

		// Delivery guys get a mark one unit in front of their own z, other customers use their
		// station's depth; either way the mark sits 1.3 units above the customer.
		float customerZ = customer is DeliveryGuy ? customer.transform.position.z - 1 : customer.currentStation.transform.position.z;
		GameObject greenMark = Object.Instantiate(GameParameters.Instance.GreenCheckmarkPrefab, new Vector3(customer.transform.position.x, customer.transform.position.y + 1.3f, customerZ),
        Quaternion.identity, customer.currentStation.transform);

		// Keyed by the customer's station so that arriving at or finishing work on that station
		// removes it.
		greenManeksList.Add(new GreenCheckMarkData {Button = customer.currentStation, GreenCheckMarks = greenMark});
	}

	/// <summary>
	/// Unlike the private creators, this and the next two overloads ignore greenMarkEnabled and
	/// BlockedGreenMark.
	/// </summary>
	public void CreateGreenMark(Transform tr, GameButton button)
	{		
		GameObject greenMark = Object.Instantiate(GameParameters.Instance.GreenCheckmarkPrefab, new Vector3(tr.position.x, tr.position.y, 0), Quaternion.identity, tr);

		greenManeksList.Add(new GreenCheckMarkData {Button = button, GreenCheckMarks = greenMark});
	}

	public void CreateGreenMark(Customer customer)
	{
		CreateGreenMark(customer.currentStation.transform, new Vector3(customer.transform.position.x, customer.transform.position.y + 1.3f, customer.transform.position.z - 1), customer.currentStation);
	}

	public void CreateGreenMark(Transform parent, Vector3 pos, GameButton button)
	{
		GameObject greenMark = Object.Instantiate(GameParameters.Instance.GreenCheckmarkPrefab, new Vector3(pos.x, pos.y, pos.z), Quaternion.identity, parent);

		greenManeksList.Add(new GreenCheckMarkData {Button = button, GreenCheckMarks = greenMark});
	}

	/// <summary>
	/// Removes one entry per call, the oldest for that button, since FirstOrDefault scans in
	/// insertion order; it is a no-op when marks are disabled, even for marks made by the public
	/// overloads.
	/// </summary>
	public void RemoveGreenMark(GameButton button)
	{
		if (greenMarkEnabled == false)
		{
			return;
		}

		GreenCheckMarkData toBeRemoved = greenManeksList.FirstOrDefault(x => x.Button == button);
		if (toBeRemoved == null)
		{
			return;
		}

		Object.Destroy(toBeRemoved.GreenCheckMarks);
		greenManeksList.Remove(toBeRemoved);
	}

	/// <summary>
	/// Destroys every mark object, then empties the list; a no-op when marks are disabled.
	/// </summary>
	private void RemoveAllGreenMarks()
	{
		if (greenMarkEnabled == false)
		{
			return;
		}

		foreach(GreenCheckMarkData greenCheckMarksDatas in greenManeksList)
		{
			Object.Destroy(greenCheckMarksDatas.GreenCheckMarks); 
		}

		greenManeksList.Clear();
	}

	//------------------------------------------------------------------------------------------
	public override IEnumerator Init()
	{
		// The machine starts in IdleState; each state class is registered once, and WorkState is
		// registered per target type it can work on.
		_machine = new SKStateMachine<CharacterBehaviour>(this, new IdleState());

        _machine.addState(new HeroMoveToState());
        _machine.addState(new CineMoveToState());
		_machine.addState(new MistakeState());
		_machine.addState(new WorkState<ProductButton>());
        _machine.addState(new WorkState<IngredientButton>());
        _machine.addState(new WorkState<Station>());
		_machine.addState(new HeroRestockState());
		_machine.addState(new WorkState<CookerButton>());
		_machine.addState(new WorkState<SelfCookingItemButton>());
		_machine.addState(new HeroCheckoutState());
		_machine.addState(new HeroSimpleGameState());
		_machine.addState(new WorkOnObjectiveState());
		_machine.addState(new WorkState<DeliveryObjective>());
		_machine.addState(new WorkState<RequestAttentionObjective>());
		_machine.addState(new DeliveryStates.StockDeliveryState());

		// Created here and read by Tick and every handler, so none of them may run before Init.
		_stateQueue = new Queue<BaseParam>();

		yield return null;
	}

	//-----------------------------------------------------------------------------------
	protected override void OnEnable()
	{
		// Listeners are registered under this object's context, the same object that OnDisable
		// passes to UnregisterFromAllEvents.
		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.heroMistake.AddListener(OnHeroMistake);
			events.heroStartsMoving.AddListener(OnHeroStartsMoving);
			events.heroArrivedAtDestination.AddListener(OnHeroArrivedAtDestination);

			events.workStarting.AddListener(OnWorkStarting);
			events.workFinished.AddListener(OnWorkFinished);

			events.ingredientClicked.AddListener(OnItemClickReceived);
			events.productClicked.AddListener(OnItemClickReceived);
			// Restock clicks go through a filter that ignores a button already carrying a mark.
			events.restockClicked.AddListener(OnItemClickReceivedSingleMark);
			events.cookerClicked.AddListener(OnItemClickReceived);
			events.selfCookingItemButtonPressed.AddListener(OnItemClickReceived);

			events.loot.AddListener(OnLootObject);

			events.stationClicked.AddListener(OnStationClickReceived);
			events.serviceBalloonClicked.AddListener(OnServiceBalloonClicked);

			events.objectiveClicked.AddListener(OnObjectiveClicked);

			events.levelReady.AddListener(ReplaceOnNavMesh);
			events.levelLoaded.AddListener(OnLevelLoaded);
			events.onClearLevel.AddListener(OnClearLevel);

			events.introFinished.AddListener(SetHeroStartPosition);
		}

		base.OnEnable();
	}

	/// <summary>
	/// Skipped while the cinematic scene is paused or when the level has no checkout; otherwise the
	/// hero is placed on the checkout hero point and instantly turned toward negative z.
	/// </summary>
	private void SetHeroStartPosition()
	{
		if (InGameCinematicSceneLoader.Instance.Pause == true)
			return;

		if (CheckoutStation.Instance == null)
			return;

		transform.position = CheckoutStation.Instance.heroPoints.WorldPosition;
		SetLookAt(new Vector3(0, 0, -100), instantLookAt: true);
	}

	private void OnLevelLoaded(LevelComposition composition)
	{
		// An override of 0 means use the level's tray size, e.g. override 0 with traySize 4 gives
		// 4, while override 6 gives 6.
		int size = GameParameters.Instance.OverrideTraySize == 0 ? composition.balancing.traySize : GameParameters.Instance.OverrideTraySize;
		_inventory = new Inventory(size);
		_inventory.RegisterEvents();

		// Marks are enabled only for the level whose location display name equals this exact
		// string, and disabled for every other level.
		greenMarkEnabled = false;
		if (composition.balancing.location.displayName == "EAA_MVP_Bar")
		{
			greenMarkEnabled = true;
		}
	}

	/// <summary>
	/// The inventory is null between a clear and the next level load.
	/// </summary>
	private void OnClearLevel()
	{
		if (_inventory != null)
		{
			_inventory.UnregisterEvents();
			_inventory = null;
		}
	}

	//-----------------------------------------------------------------------------------
	protected override void OnDisable()
	{

		// While paused, both the base disable and unregistering are skipped, so listeners remain
		// attached.
		if (InGameCinematicSceneLoader.Instance.Pause == true)
			return;

		base.OnDisable();
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	//-----------------------------------------------------------------------------------
	protected override void Tick()
	{
		// The machine is not updated while paused, but queued state changes below still apply.
		if (InGameCinematicSceneLoader.Instance.Pause == false)
			_machine.update(LevelScheduler.floatLevelDeltaTime);

		if (_stateQueue.Count > 0 && _machine.currentState.IsInteruptible())
		{
			// The head is only peeked, not removed; it stays as the current action until
			// OnActionFinished or a reset dequeues it.
			BaseParam param = _stateQueue.Peek();
			_machine.changeState(param);
		}
	}

	//-----------------------------------------------------------------------------------
	public void OnHeroMistake(GameButton button)
	{
		// Drops only the failed head action; anything queued after it stays.
		if (StateQueueCount() > 0) _stateQueue.Dequeue();
		ResetServiceChainCombo();
		_machine.changeState<MistakeState>();
		_inventory.CancelAllReservations();
		RemoveAllGreenMarks();
	}

	/// <summary>
	/// Plays the mistake animation facing the camera side without changing state, and only when
	/// nothing is queued.
	/// </summary>
	public void FakeMistake()
	{
		if (StateQueueCount() > 0)
			return;

		SetLookAt(transform.position + Vector3.back);
		Character.AnimatorSetTrigger("mistake");
	}

	/// <summary>
	/// Same steps as ForceHeroStateReset: drop the head action and go idle, leaving later entries
	/// queued.
	/// </summary>
	public void StopCurrentState()
	{
		if (_stateQueue.Any())
			_stateQueue.Dequeue();

		_machine.changeState<IdleState>();
	}

	public void ForceHeroStateReset()
	{
		if (_stateQueue.Any())
			_stateQueue.Dequeue();

		_machine.changeState<IdleState>();
	}


	/// <summary>
	/// Empties the queue and queues an idle parameter, so Tick applies IdleState when the current
	/// state allows interruption.
	/// </summary>
	public void ToIdleState()
	{
		ClearStateQueue();
		ParamForState<IdleState> p = new ParamForState<IdleState>();
		EnqueueStateParam(p);

		SimpleAnimation sa = Character.characterAnimator.GetComponent<SimpleAnimation>();
		if (sa != null)
		{
			sa.Stop();
		}
		SetLookAtCamera();

	}

	public void ResetServiceChainCombo()
	{
		serviceChainCombo = 0;
	}

	/// <summary>
	/// Fires the event only from the second consecutive increment: 1 sends nothing, 2 sends 2, 3
	/// sends 3.
	/// </summary>
	public void IncreaseServiceChainCombo()
	{
		serviceChainCombo++;

		if (serviceChainCombo > 1)
		{
			GameEventSystem.Events.serviceChainCombo.Invoke(serviceChainCombo);
		}
	}

	//-----------------------------------------------------------------------------------
	//-----------------------------------------------------------------------------------
	protected void OnWorkStarting(GameButton button)
	{
		Character.work = true;
	}

	//-----------------------------------------------------------------------------------
	//-----------------------------------------------------------------------------------
	protected void OnWorkFinished(GameButton button)
	{
		Character.work = false;
		RemoveGreenMark(button);
	}

	//-----------------------------------------------------------------------------------
	//-----------------------------------------------------------------------------------
	protected void OnHeroStartsMoving(ICharacterDestination destination)
	{
		// Leaving any place clears the current station; going to a navmesh point or ingredient
		// keeps compounds, while any other destination cancels them all.
		currentStation = null;

		if (destination is NavmeshPoint || destination is IngredientButton)
		{
			return;
		}

		GameEventSystem.Events.allCompoundsCancelled.Invoke();
	}

	//-----------------------------------------------------------------------------------
	//-----------------------------------------------------------------------------------
	protected void OnHeroArrivedAtDestination(ICharacterDestination destination)
	{
		GameButton sb = destination as GameButton;

		// Cela permet de n'arreter de blink que si le bouton en question est un GameButton
		// (Donc pas un NavMeshPoint pour les cameriers par exemple)
		if (sb)
		{
			sb.StopHighlight();
		}

		// Only arriving at a Station removes its mark here; other buttons lose theirs in
		// OnWorkFinished.
		currentStation = destination as Station;
		if (currentStation == null)
			return;

		RemoveGreenMark(sb);
	}

	private void OnItemClickReceivedSingleMark(ItemButton theItemButton)
	{
		if (Buzy)
		{
			return;
		}

		if (greenManeksList.Any(x => x.Button == theItemButton) == false)
		{
			OnItemClickReceived(theItemButton);
		}
	}

	//-----------------------------------------------------------------------------------
	private void OnItemClickReceived(ItemButton theItemButton)
	{

		if (Buzy)
			return;

		// Without at least one hero point there is nowhere to walk, so the click is rejected with
		// an error.
		if (theItemButton.heroPoints == null || theItemButton.heroPoints.Length == 0)
		{
			Debug.LogError("You are trying to move to " + theItemButton.name + " but it has no hero forwardAnchor");
			return;
		}

		// event priority: last event first !
		EnqueueCharacterDestination(theItemButton);

		// The highlight is stopped again when the hero arrives at this button.
		theItemButton.Highlight();

		BaseParam[] stateParams = theItemButton.CreateStateParams();
		if (stateParams != null)
		{
			EnqueueStateParams(stateParams);
		}

		// Called after queuing, so the mark's stacking offset counts earlier clicks on the same
		// button.
		CreateGreenMarkForGameButton(theItemButton);
	}

	//-----------------------------------------------------------------------------------
	private void OnObjectiveClicked(BaseObjective objective)
	{
		if (Buzy)
			return;

		EnqueueCharacterDestination(objective);

		BaseParam[] stateParams = objective.CreateStateParams();
		if (stateParams != null)
		{
			EnqueueStateParams(stateParams);
		}
	}

	private void OnServiceBalloonClicked(Customer theCustomer)
	{
		if (Buzy)
		{
			return;
		}

		// Routes through the station click path, then marks the customer.
		if (theCustomer.currentStation != null)
		{
			OnStationClickReceived(theCustomer.currentStation);
			CreateGreenMarkForCustomer(theCustomer);
		}
	}

	//-----------------------------------------------------------------------------------
	private void OnStationClickReceived(Station theStation)
	{
		if (Buzy)
			return;

		// station click has been overriden by service click
		if (aCustomerIsSelected == true)
		{
			aCustomerIsSelected = false;
			return;
		}

		// The hero never serves luggage treatment; the click counts as a mistake only while
		// Charlie is busy, and otherwise it is ignored.
		if (theStation.GetOccupant() != null && theStation.GetOccupant().currentOrder.service is LuggageTreatment)
		{
			if (Charlie.Instance.Busy)
			{
				_machine.changeState<IdleState>();
				theStation.GetOccupant().DisplayMistake();
				GameEventSystem.Events.heroMistake.Invoke(theStation);
			}
			return;
		}

		CreateGreenMarkForCustomer(theStation.occupant);

		// A clean table only needs the walk, so no state parameter is queued.
		if (theStation is CleanTableStation)
		{
			EnqueueCharacterDestination(theStation);
			return;
		}

		// Checkout queues the walk, a highlight and a checkout state.
		if (theStation is CheckoutStation)
		{
			EnqueueCharacterDestination(theStation);
			theStation.Highlight();

			HeroCheckoutParam param = new HeroCheckoutParam();
			EnqueueStateParam(param);
			return;
		}

		// event priority: last event first !
		if (theStation.heroPoints == null || theStation.heroPoints.Length == 0)
		{
			return;
		}

		if (theStation.AccessibleByHero() == false)
		{
			return;
		}

		// An occupant that does not require the hero makes the click a no-op.
		if (theStation.IsOccupied() && theStation.GetOccupant().RequiresHero() == false)
		{
			return;
		}

		EnqueueCharacterDestination(theStation);

		// The occupant takes priority; a reservation is used only for an empty station.
		Customer customer = null;
		if (theStation.IsOccupied())
		{
			customer = theStation.GetOccupant();
		}
		else if (theStation.IsReserved())
		{
			customer = theStation.GetCustomerReservation();
		}

		if (customer == null)
		{
			return;
		}

		theStation.Highlight();

		// Duplicates are judged by BaseParam.Equals against the most recently queued parameters.
		BaseParam param2 = theStation.CreateStateParam(customer);
		if (param2 != null)
		{
			// test prevent two same successive states (double click for instance)
			int n = _stateQueue.Count;
			bool prevPrevSameStateParam = false;
			if (n > 0)
			{
				prevPrevSameStateParam = _stateQueue.ElementAt(n - 1).Equals(param2);
			}
			if (n > 1)
			{
				prevPrevSameStateParam = _stateQueue.ElementAt(n - 2).Equals(param2);
			}

			if (!prevPrevSameStateParam)
			{
				EnqueueStateParam(param2);
			}
		}
	}

    /// <summary>
    /// The speed is stored only when positive and is read by Speed only while a cinematic is
    /// playing.
    /// </summary>
    public override void CinematicMoveTo(Vector3 position, float speed = -1)
	{
        if (speed > 0f)
            cineSpeed = speed;

		CineMoveToParam param = new CineMoveToParam(position, NavmeshPoint.SpaceParam.WorldSpace);
		EnqueueStateParam(param);
	}

	protected void OnLootObject(LootObject loot)
	{
		ResetServiceChainCombo();
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void CheckMouseClic()
	{
		
	}

	//////////
	public void DoDelivery(Delivery delivery)
	{
		StartCoroutine(AnimatedTakeDelivery(delivery));
	}

	/// <summary>
	/// Waits giveTime in level time, so pauses in level time delay it.
	/// </summary>
	private IEnumerator AnimatedTakeDelivery(Delivery delivery)
	{
		yield return new WaitForDurationInLevel(delivery.giveTime);

		// Consumes the first product of the request, if any.
		if (delivery.productRequest)
			GameEventSystem.Events.inventoryProductConsumed.Invoke(delivery.productRequest.products.FirstOrDefault());

		// The success event is sent only for deliveries that are not stock objects.
		if (!delivery.stockObject) GameEventSystem.Events.deliverySuccess.Invoke(delivery);

		// Attached to the right hand when set, otherwise to the hero, keeping the object's local
		// offsets.
		if (delivery.instanciedObject)
			delivery.instanciedObject.transform.SetParent(Character.rightHand ?? transform, false);
	}

	//-----------------------------------------------------------------------------------
	public override void OnActionFinished()
	{
		if (_stateQueue.Count > 0)
			_stateQueue.Dequeue();

		if (_stateQueue.Any())
		{
			BaseParam param = _stateQueue.Peek();
			_machine.changeState(param);
		}
		else
			_machine.changeState<IdleState>();
	}

	public void MoveHeroToGameButton(GameButton button)
	{
		EnqueueCharacterDestination(button);
	}

	/// <summary>
	/// The level argument is not read, which lets the cheat pass null.
	/// </summary>
	private void ReplaceOnNavMesh(LevelComposition level)
	{
		NavMeshHit hit;
		// Projects the position onto navmesh space and searches within 0.1 units; a hit snaps the
		// hero onto the mesh.
		if (NavMesh.SamplePosition(PlaneProj.Instance.WorldToNavmesh(transformCached.position), out hit, 0.1f, NavMesh.AllAreas))
		{
			transformCached.position = PlaneProj.Instance.NavmeshToWorld(hit.position);
		}
		else
		{
			// With no nearby mesh, the hero is moved to the first checkout hero point and turned
			// down, if a checkout exists.
			CheckoutStation cs = FindObjectOfType<CheckoutStation>();
			if (cs)
			{
				transformCached.position = cs.heroPoints[0].WorldPosition;
				SetLookAt(transformCached.position + Vector3.down, instantLookAt: false);
			}
		}
	}

	[CheatFunction(CheatCategory.InGame)]
	static void ReplaceHeroOnNavMesh()
	{
		Hero hero = FindObjectOfType<Hero>();
		hero.ReplaceOnNavMesh(null);
	}

	[CheatFunction(CheatCategory.Data, true)]
	static void DeleteAllPlayerData()
	{
		TMPPopupDialog dialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup, false, false);
		// Only a click result of 1 deletes all PlayerPrefs, saves and quits, after the dialog has
		// closed; any other result just closes it.
		dialog.Init(clicked =>
		{
			dialog.Close(() =>
			{
				if (clicked == 1)
				{
					PlayerPrefs.DeleteAll();
					PlayerPrefs.Save();
					Application.Quit();
				}
			});
		}, "Clear player prefs", "This will reset everything, are you sure?", "No", "Sure");
	}
}
