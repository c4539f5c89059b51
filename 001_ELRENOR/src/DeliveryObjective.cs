/*
 * Runs a delivery event. At each shift start it resets progress, prepares the configured
 * deliveries and starts an appearance schedule that spawns and cancels delivery men over the shift
 * duration taken from level balancing. Each spawn picks a delivery and a stock position from a
 * running index, then waits until the previous delivery man is inactive before spawning the next.
 * Each successful delivery raises progress, and the objective ends with success once the required
 * count is reached. The hero can work on it only while a delivery is current and any requested
 * products are in his inventory.
 */
using ELRENOR;
using ELRENOR.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class DeliveryObjective : BaseObjective
{
	[SerializeField]
	[AnchorRef(iconName = "delivery_spawn")]
	private AnchorReference deliverySpawn;
	[SerializeField]
	[AnchorRef(iconName = "delivery_man_parcel")]
	private AnchorReference deliveryPosition;
	[SerializeField]
	[AnchorRef(iconName = "delivery_parcel")]
	private AnchorReference stockPositions;
	[SerializeField]
	private Delivery[] deliveries;
	/// <summary>
	/// Also serves as MaxCount and as the divisor for progress.
	/// </summary>
	[Tooltip("The required amount of deliveries to win the event."), SerializeField]
	private int deliverAmountToComplete;
	public MultipleAppearanceParameters appearances;
	/// <summary>
	/// Stays 0 until levelLoaded sets it from the balancing service duration; the value it holds at
	/// Initialize is what the appearance schedule receives.
	/// </summary>
	private int shiftDuration;
	private int progressCount;
	/// <summary>
	/// Reset to -1 each shift, so the first spawn increments it to 0.
	/// </summary>
	private int deliveryIndex;
	private DeliveryMan man;
	private Delivery currentDelivery;
	public override int MaxCount
	{
		get
		{
			return this.deliverAmountToComplete;
		}
	}
	public AnchorPoint DeliveryPosition
	{
		get
		{
			return this.deliveryPosition;
		}
	}
	public AnchorPoint SpawnPoint
	{
		get
		{
			return this.deliverySpawn;
		}
	}
	protected override void OnEnable()
	{
		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.startOfShift.AddListener(new UnityAction<LevelComposition>(this.OnStartOfShift));
			events.levelLoaded.AddListener(new UnityAction<LevelComposition>(this.OnLevelLoaded));
			events.deliveryCanceled.AddListener(new UnityAction<Delivery>(this.OnDeliveryCanceled));
			events.deliverySuccess.AddListener(new UnityAction<Delivery>(this.OnDeliverySuccess));
		}
		this.pointable.enabled = false;
		base.OnEnable();
	}
	protected override void OnDisable()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}
	public override void OnClicked()
	{
		GameEventSystem.Events.objectiveClicked.Invoke(this);
	}
	private void OnLevelLoaded(LevelComposition level)
	{
		this.shiftDuration = level.balancing.serviceDuration;
	}
	private void OnDeliveryCanceled(Delivery canceledDelivery)
	{
		if (canceledDelivery != this.currentDelivery)
		{
			Debug.LogError("Something's fishy: canceled delivery isn't the current one");
		}
	}
	public override Vector3 MessagePosition
	{
		get
		{
			// Uses the current delivery's stock object position if there is one, then the custom
			// message position if any is set, and otherwise the delivery man's balloon anchor.
			return (!this.currentDelivery.stockObject) ? ((this.customMessagePosition.Count <= 0) ? this.man.Character.GetBalloonAnchorPosition() : this.customMessagePosition.WorldPosition) : this.currentDelivery.stockObject.transform.position;
		}
	}
	private void OnDeliverySuccess(Delivery delivery)
	{
		if (delivery.instanciedObject)
		{
			delivery.instanciedObject.SetActive(false);
		}
		if (delivery.stockObject)
		{
			delivery.stockObject.gameObject.SetActive(true);
		}
		this.progressCount++;
		// With 3 required, the third success sets progress to 3/3 = 1 and ends the objective with
		// success.
		int deliverAmountToComplete = this.deliverAmountToComplete;
		base.SetProgress((float)this.progressCount / (float)deliverAmountToComplete);
		if (this.progressCount == deliverAmountToComplete)
		{
			base.End(true);
		}
		if (delivery != this.currentDelivery)
		{
			Debug.LogError("Something's fishy: successfull delivery isn't the current one");
		}
	}
	protected void OnStartOfShift(LevelComposition levelCompo)
	{
		this.Initialize();
	}
	protected override void Initialize()
	{
		base.Initialize();
		this.progressCount = 0;
		for (int i = 0; i < this.deliveries.Length; i++)
		{
			this.deliveries[i].Init(this, i);
		}
		this.deliveryIndex = -1;
		// Handlers are removed before being added, so a second shift start keeps one of each.
		this.appearances.show -= new System.Action(this.DeliveryManSpawn);
		this.appearances.hide -= new System.Action(this.CancelDelivery);
		this.appearances.show += new System.Action(this.DeliveryManSpawn);
		this.appearances.hide += new System.Action(this.CancelDelivery);
		base.StartCoroutine(this.appearances.Tick(this.shiftDuration));
	}
	private void DeliveryManSpawn()
	{
		this.deliveryIndex++;
		// The same running index selects both the delivery and its stock position through Modulo.
		Delivery delivery = this.deliveries.Modulo(this.deliveryIndex);
		delivery.stockPosition = this.stockPositions.Modulo(this.deliveryIndex);
		base.StartCoroutine(this.Deliver(delivery));
	}
	private IEnumerator Deliver(Delivery delivery)
	{
		// Waits one frame at a time while the previous delivery man is still active, so a new
		// spawn never replaces one still on screen.
		while (this.man && this.man.gameObject.activeSelf)
		{
			yield return null;
		}
		// currentDelivery changes only after that wait, so events raised during the wait still
		// refer to the previous delivery.
		this.currentDelivery = delivery;
		this.man = DeliveryMan.Spawn(delivery, base.transform);
		this.CheckForMaterialsToControl();
		yield break;
	}
	private void CancelDelivery()
	{
		this.man.CancelDelivery();
	}
	
	public override BaseParam[] CreateStateParams()
	{
		List<BaseParam> list = new List<BaseParam>();
		list.Add(new WorkOnObjectiveStateParam(this));
		// The move-to-stock and stock steps are added only when the hero qualifies and the
		// delivery has a stock object.
		if (this.CanHeroWorkOnButton(Hero.Instance) && this.currentDelivery.stockObject)
		{
			list.Add(new MoveToParam(this.currentDelivery.stockPosition));
			list.Add(new DeliveryStates.StockDeliveryStateParams(this.currentDelivery));
		}
		return list.ToArray();
	}
	public override bool CanHeroWorkOnButton(Hero hero)
	{
		// True when a delivery is current and either it requests nothing or the hero's inventory
		// contains the requested products.
		return this.currentDelivery != null && (this.currentDelivery.productRequest == null || hero.Inventory.ContainsProduct(this.currentDelivery.productRequest.products));
	}
	public override IEnumerator Work(CharacterBehaviour hero)
	{
		Delivery delivery = this.deliveries.Modulo(this.deliveryIndex);
		// Work ends when the delivery's hero exchange animation, played on the worker, finishes.
		yield return delivery.heroExchangeAnimation.PlayOn(hero.Character, 0);
		yield break;
	}
	/// <summary>
	/// The cheats act on the first DeliveryObjective found in the scene and force a spawn or a
	/// cancel outside the appearance schedule.
	/// </summary>
	[CheatFunction(CheatCategory.InGame, true)]
	public static void StartDelivery()
	{
		DeliveryObjective deliveryObjective = UnityEngine.Object.FindObjectOfType<DeliveryObjective>();
		if (deliveryObjective)
		{
			deliveryObjective.DeliveryManSpawn();
		}
	}
	[CheatFunction(CheatCategory.InGame, true)]
	public static void StopDelivery()
	{
		DeliveryObjective deliveryObjective = UnityEngine.Object.FindObjectOfType<DeliveryObjective>();
		if (deliveryObjective)
		{
			deliveryObjective.CancelDelivery();
		}
	}
	
}
