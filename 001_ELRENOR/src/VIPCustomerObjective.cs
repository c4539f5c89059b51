using System;
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.AI;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class VIPCustomerObjective : BaseObjective
{
    [AnchorRef(iconNameFunction = "clientIcon", mustBeOnNavmesh = true)]
	public AnchorReference TargetPoint;
    [AnchorRef(iconNameFunction = "clientIcon", mustBeOnNavmesh = true)]
    public AnchorReference ExitPoint;
    [AnchorRef(iconNameFunction = "clientIcon", mustBeOnNavmesh = true)]
    public AnchorReference SpawnPlace;

	[SerializeField]
	private Customer customerPrefab;

    [SerializeField]
    private List<VipProductInfo> vipProductInfos;
	[SerializeField]
	private int askDelay = 5000;
    private int customerArriveDelay = 5000;

    [SerializeField]
	private ProductRequest attentiontRequest;

	[SerializeField]
	private Station station;
	[SerializeField]
	private CustomerParameters customerParameters;

	private int servesMaxCount;
	private int servesCount;

	private Customer vipCustomer;
	private MoveToParam heroMoveParam;
	private Product currentAskedProduct;
	private int currentRequestIndex;

	public override int MaxCount => servesMaxCount;
	private Coroutine failCoroutine;
	private bool blocked;

	private VIPCustomerObjectiveSettings objectiveSettings;
	private bool clickBlocker;

    protected override void OnEnable()
    {
        base.OnEnable();
        using (ELRENOR.GameEventSystem.Context(this))
        {
            var eventHolder = ELRENOR.GameEventSystem.Events;
            eventHolder.serviceBalloonClicked.AddListener(OnBalloonClicked);
            eventHolder.startOfShift.AddListener(StartOfShift);
            eventHolder.heroArrivdAtPoint.AddListener(HeroArrivedToStation);
        }
    }

    private void StartOfShift(LevelComposition level)
	{
		objectiveSettings = ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel.ObjectiveSettings as VIPCustomerObjectiveSettings;
		if (objectiveSettings != null)
		{
			vipProductInfos = objectiveSettings.VipProductInfos;
			customerPrefab = objectiveSettings.CustomerPrefab;
			customerParameters = objectiveSettings.CustomerParameters;
			askDelay = objectiveSettings.AskDelay;
			customerArriveDelay = objectiveSettings.ArriveDelay;
		}

		servesMaxCount = vipProductInfos.Count;
		SetupVipCustomer();

        var param = new MoveToParam(TargetPoint);
		vipCustomer.MoveTo(param);

		StartCoroutine(CustomerArriveCoroutine());

		Initialize();
	}

    private IEnumerator CustomerArriveCoroutine()
    {
        yield return new WaitForMilliseconds(customerArriveDelay);
        DoRequest(currentRequestIndex);
    }

	private void EndOfShift()
	{
		if (!IsSuccessfull)
		{
			CustomerExit();
			End(false);
		}
	}

	private void SetupVipCustomer()
	{
		vipCustomer = Instantiate(customerPrefab);
		vipCustomer.name = customerPrefab.name;
        vipCustomer.transform.position = SpawnPlace.WorldPosition;
		vipCustomer.currentStation = station;

        customerParameters.orderList = new List<CustomerParameters.Order>();
        foreach (VipProductInfo vipProductInfo in vipProductInfos)
        {
            ProductRequest pr = vipProductInfo.ProductRequest;
            pr.quickServiceTime = vipProductInfo.BalloonTime;
            CustomerParameters.Order order = new CustomerParameters.Order(this.station.parameters, pr);
            customerParameters.orderList.Add(order);
        }

        vipCustomer.SetParameters(customerParameters);
	}

	private void OnBalloonClicked(Customer customer)
	{
		if (customer != vipCustomer)
			return;

		if (CanHeroWorkOnButton(Hero.Instance))
		{
            if (clickBlocker)
                return;
            
			heroMoveParam = new MoveToParam(heroPoints[0]);
			Hero.Instance.EnqueueStateParam(heroMoveParam);

			if (ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel.locationType == LevelBalancing.LocationType.Bar)
			{
				Hero.Instance.CreateGreenMark(vipCustomer);
			}
			
			if (failCoroutine != null)
			{
				StopCoroutine(failCoroutine);
				failCoroutine = null;
			}

            clickBlocker = true;
		}
		else
		{
			Hero.Instance.FakeMistake();
		}
	}

	private void HeroArrivedToStation(MoveToParam param)
	{
		if (param == heroMoveParam)
		{
			vipCustomer.Character.CloseBalloon(true);
			Hero.Instance.SetLookAt(vipCustomer.transform.position);
			Hero.Instance.EnqueueStateParam(new WorkOnObjectiveStateParam(this));
		}
	}

	public override bool CanHeroWorkOnButton(Hero hero)
	{
        return !IsFinished && (currentAskedProduct == attentiontRequest.products[0] || hero.Inventory.Contains(currentAskedProduct));
	}

	public override IEnumerator Work(CharacterBehaviour worker)
	{
		if (blocked)
		{
			yield break;
		}

		if (ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel.locationType == LevelBalancing.LocationType.Bar)
		{
			Hero.Instance.RemoveGreenMark(vipCustomer.currentStation);
		}
		
		yield return new WaitForSeconds(workAnimation.duration / 1000f);
		bool served = ServeProduct(currentAskedProduct);

		if (servesCount < servesMaxCount && served)
		{
            clickBlocker = false;
			servesCount += 1;

			var step = (float)servesCount / (float)MaxCount;
			gauge.SetProgress(step);

			if (servesCount == MaxCount)
			{
				CustomerExit();
				End(true);
			}
			else
			{
				vipCustomer.Character.CloseBalloon(true);
				vipCustomer.ToIdle();
				blocked = true;

				if (failCoroutine != null)
				{
					StopCoroutine(failCoroutine);
					failCoroutine = null;
				}

				CustomInvoke.Invoke(this, () =>
				{
					DoRequest(currentRequestIndex += 1, false);
				}, askDelay);
			}
		}
	}

	private void DoRequest(int requestIndex, bool enqueue = true)
    {
        vipProductInfos[requestIndex].ProductRequest.ShouldRaiseCustomerHand = false;
        var order = new CustomerParameters.Order(station.parameters, vipProductInfos[requestIndex].ProductRequest);
		if (enqueue)
		{
			vipCustomer.EnqueueStateParam(new AskForServiceParam(order));
		}
		else
		{
			vipCustomer.ChangeState(new AskForServiceParam(order));
		}

		currentAskedProduct = vipProductInfos[requestIndex].ProductRequest.products[0];

		failCoroutine = CustomInvoke.Invoke(this, () => {
			CustomerExit();
			End(false);
		}, vipProductInfos[requestIndex].ProductRequest.quickServiceTime);

		blocked = false;
    }

	private bool ServeProduct(Product product)
	{
        if (product == attentiontRequest.products[0])
        {
            return true;
        }

		var inventory = Hero.Instance.Inventory;

        List<Product> removedProducts;
		var l = new List<Product>(); l.Add(product);
		removedProducts = inventory.GetProducts(l);

		if (removedProducts.Count > 0)
		{
			ELRENOR.GameEventSystem.Events.inventoryProductConsumed.Invoke(removedProducts[0]);

            clickBlocker = false;
			return true;
		}

		return false;
	}

	private void CustomerExit()
	{
		blocked = true;
		vipCustomer.Character.CloseBalloon(true);
        vipCustomer.MoveTo(new MoveToParam(ExitPoint));
	}

	public override ELRENOR.Core.BaseParam[] CreateStateParams() { return new ELRENOR.Core.BaseParam[] { new WorkOnObjectiveStateParam(this) }; }

	public override void End(bool success)
	{
		base.End(success);
		if (success && progressEvents.Length > 0)
		{
			progressEvents[0].OnReachedPercentage.Invoke();
		}
	}
}

[Serializable]
public class VipProductInfo
{
    public ProductRequest ProductRequest;
    public int BalloonTime = 10000;
}
