/*
 * Base type for places where a customer is served and the hero works. A customer first reserves a
 * station, then becomes its occupant through CustomerHasArrived, and FreeStation clears both;
 * IsFree also requires the station not to be blocked. Every enabled station joins a static list,
 * which GetBestAvailableStationWithParameters searches for the highest-upgrade free station
 * sharing a set of StationParameters. Stations also decide whether the hero may work, hand out
 * anchor points for heroes and customers, build the state parameters for a hero's service, and
 * validate their own setup.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class Station : GameButton
{
    [Space(5, order = 11), Header("Station", order = 12)]
    [AnchorRef(iconNameFunction = nameof(clientIcon), mustBeOnNavmesh = true)]
    public AnchorReference customerPoints;
    [AnchorRef(nameof(CanHostSimpleGames), iconNameFunction = nameof(simpleGameIcon))]
    public AnchorReference simpleGamePoint;
    [AnimationTrigger(nameof(GameParameters.customerWaitAnimationTriggers))]
    public string customerWaitingAnimation;

    /// <summary>
    /// Static registry of enabled stations, filled in OnEnable and emptied in OnDisable;
    /// matchingStations is a shared scratch list cleared on each search.
    /// </summary>
    protected static List<Station> allStations = new List<Station>();
    protected static List<Station> matchingStations = new List<Station>();

    internal Action<Service> OnLeave;

    public StationParameters parameters;
    public QueueNodeType QueueNodeType;
    public ServiceBalloonType ServiceBalloonType;
    
    [AnchorRef(iconNameFunction = nameof(simpleGameIcon))]
    public AnchorReference serviceBalloonPoint;
    
    internal bool Blocked;
    internal Customer occupant;
    internal Customer customerReservation;

    protected bool accessibleByHero;

    public bool IsOutOfOrder { get; set; }

    public float heartPointMultiplier = 1f;

    protected virtual bool CanHostSimpleGames()
    {
        return true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        accessibleByHero = true;

        if (parameters)
        {
            // The hero cannot reach the station when any of its services is a SelfTreatment and it
            // has no hero points.
            for (int i = parameters.services.Length - 1; i >= 0; i--)
            {
                if (parameters.services[i] is SelfTreatment && heroPoints.Length == 0)
                    accessibleByHero = false;
            }
        }

        allStations.Add(this);

        GameEventSystem.Events.startOfShift
            .AddListener(OnStartOfShift, this);
    }

    protected override void OnDisable()
    {
        allStations.Remove(this);
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    protected void OnStartOfShift(LevelComposition levelCompo)
    {
        if (justUpgraded)
        {
            FlickBlink();
        }
    }

    public override void ApplyUpgradeLevel(int upgrade)
    {
        base.ApplyUpgradeLevel(upgrade);

        // A negative level applies only the base upgrade and keeps the current parameters.
        if (upgrade < 0)
        {
            return;
        }

        // Clones the parameters so changing the balloon sprite leaves the shared asset untouched.
        // The name is restored because StationParameters equality compares names, so the clone
        // still matches the asset in station searches.
        string savedName = parameters.name;
        parameters = Instantiate(parameters);
        parameters.name = savedName;

        parameters.balloonSprite = AvailableUpgrades[upgrade].balloonSprite;
    }

    /// <summary>
    /// nice accessor interface
    /// </summary>
    /// <returns></returns>
    public virtual Customer GetOccupant()
    {
        return occupant;
    }

    public virtual Customer GetCustomerReservation()
    {
        return customerReservation;
    }

    public virtual bool IsOccupied()
    {
        return occupant != null;
    }

    public virtual bool IsReserved()
    {
        return customerReservation != null;
    }

    public virtual bool IsFree()
    {
        return !IsReserved() && !IsOccupied() && !Blocked;
    }

    public virtual void ReserveStation(Customer customer)
    {
        customerReservation = customer;
    }

    public virtual void FreeStation()
    {
        // The service is read before occupant is cleared so OnLeave can report it; it stays null
        // when there was no occupant or order.
        Service leavingService = null;
        if(occupant!=null && occupant.currentOrder != null)
        {
            leavingService = occupant.currentOrder.service;
        }
        customerReservation = null;
        occupant = null;
        // Listeners run after both slots are cleared, so they see the station free.
        OnLeave?.Invoke(leavingService);
        GameEventSystem.Events.CustomerLeaveStation.Invoke(this);
    }

    public virtual bool AccessibleByHero()
    {
        return accessibleByHero;
    }

    public virtual void CustomerHasArrived(Customer customer)
    {
        // Only the reserved customer may arrive; anyone else is ignored and nothing changes.
        if (customer != customerReservation)
        {
            return;
        }

        if (parameters.IsHidingCustomersMood)
        {
            customer.moodUI.canvasGroup.alpha = 0.0f;
        }
        occupant = customerReservation;
        customerReservation = null;
        customer.currentStation = this;
    }

    public override bool CanHeroWorkOnButton(Hero hero)
    {
        if (IsOutOfOrder)
        {
            return false;
        }

        // The hero can work only on an occupied station whose occupant's character is not already
        // working.
        if (IsOccupied() && !GetOccupant().Character.work)
        {
            if (!(GetOccupant().currentOrder.service is OfficeCheckoutTreatment))
            {
                // product request
                ProductRequest req = GetOccupant().currentOrder.service as ProductRequest;
                // For a product request the hero must carry the requested products; otherwise the
                // occupant shows a mistake and work is refused. Checkout treatments skip this
                // check.
                if (req && !hero.Inventory.ContainsProduct(req.products))
                {
                    occupant.DisplayMistake();
                    return false;
                }
            }
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Hero will be brought here for doing the task.
    /// </summary>
    /// <returns></returns>
    public AnchorPoint GetSimpleGamePoint()
    {
        return simpleGamePoint;
    }

    public override AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character)
    {
        // Heroes use heroPoints and everyone else uses customerPoints; an empty or missing set
        // throws instead of returning null.
        if (character is Hero)
        {
            if (heroPoints != null && heroPoints.Length > 0)
            {
                return heroPoints.NearestNavmeshPoint(character);
            }
            else
            {
                throw new NullReferenceException("No heroPoints defined at Station '" + name + "'");
            }
        }
        else
        {
            if (customerPoints != null && customerPoints.Length > 0)
            {
                return customerPoints.NearestNavmeshPoint(character);
            }
            else
            {
                throw new NullReferenceException("No customerPoints defined at Station '" + name + "'");
            }
        }
    }

    public Sprite GetBallonSprite()
    {
        return parameters.balloonSprite;
    }

    public override void OnPointerEnter()
    {
        // When the occupant is asking for a station, the pointer goes to the customer instead of
        // highlighting the station.
        if (IsOccupied() && occupant.IsAskingForStation())
        {
            occupant.OnPointerEnter();
        }
        else
        {
            base.OnPointerEnter();
        }
    }

    public override void OnClicked()
    {
        base.OnClicked();
        GameEventSystem.Events.stationClicked.Invoke(this);
    }

    public override void OnPointerExit()
    {
        if (IsOccupied() && occupant.IsAskingForStation())
        {
            occupant.OnPointerExit();
        }
        else
        {
            base.OnPointerExit();
        }
    }

    public override ELRENOR.Core.BaseParam[] CreateStateParams()
    {
        throw new Exception("Unable to create a BaseParam for a Station without specifying the Service.");
    }

    public ELRENOR.Core.BaseParam CreateStateParam(Customer customer)
    {
        // Returns null when the customer's service is not a HeroService or this station has no
        // service of the same name. A service whose result starts a SimpleGame gets the simple
        // game state; any other gets the plain work state.
        if (!(customer.currentOrder.service is HeroService heroServiceToSearchFor))
        {
            return null;
        }

        var heroService = parameters.GetServiceByName(heroServiceToSearchFor.name) as HeroService;
        if (!heroService)
        {
            return null;
        }
        
        if (heroService.result is StartGame startGame && startGame.gamePrefab is SimpleGame)
        {
            return new HeroSimpleGameStateParam(this){timedAnimation = heroService.heroTimedAnimation, customer = customer};
        }

        return new StationWorkStateParam(this){timedAnimation = heroService.heroTimedAnimation, customer = customer};
    }
    
    public override void ErrorBlink()
    {
        base.ErrorBlink();
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.sendStationErrorSFX,
            ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
    }

    /// <summary>
    /// Appends without clearing the list; the scan runs from the end of the registry, so matches
    /// arrive in reverse order of registration.
    /// </summary>
    public static void GetMatchingStations(StationParameters parameters, List<Station> result)
    {
        for (int i = allStations.Count - 1; i >= 0; i--)
        {
            if (allStations[i].parameters == parameters)
            {
                result.Add(allStations[i]);
            }
        }
    }

    public static Station GetBestAvailableStationWithParameters(StationParameters parameters)
    {
        matchingStations.Clear();
        GetMatchingStations(parameters, matchingStations);

        if (matchingStations.Count < 1)
        {
            return null;
        }

        // Only a strictly higher level replaces the pick, so among stations tied at the top level
        // the first list entry is kept.
        Station highestUpgradeStation = matchingStations[0];
        for (int i = matchingStations.Count; --i >= 0;)
        {
            if (matchingStations[i].CurrentUpgradeLevel > highestUpgradeStation.CurrentUpgradeLevel)
            {
                highestUpgradeStation = matchingStations[i];
            }
        }

        if (highestUpgradeStation.IsFree())
        {
            return highestUpgradeStation;
        }

        // When the top station is busy, levels are tried from its level down to 0, and the first
        // free station at the highest level wins. For example, levels 2 (busy), 1 (free) and 0
        // (free) return the level 1 station. If none is free, the busy top station is returned
        // anyway.
        for (int upLevel = highestUpgradeStation.CurrentUpgradeLevel; upLevel >= 0; upLevel--)
        {
            for (int i = matchingStations.Count; --i >= 0;)
            {
                if (matchingStations[i].CurrentUpgradeLevel == upLevel && matchingStations[i].IsFree())
                {
                    return matchingStations[i];
                }
            }
        }

        return highestUpgradeStation;
    }

    public override void SanityCheck()
    {
        base.SanityCheck();
        // Waiting stations are exempt from the service and hero point checks. Every station needs
        // customer points, and each child Image with a sprite must use the MAT_SpriteEnvironment
        // material.
        if (!(this is WaitingStation))
        {
            if (!parameters)
            {
                Debug.LogError("Station " + name + " has no services set!");
            }

            if (heroPoints == null || heroPoints.Length == 0)
            {
                Debug.LogError("Station " + name + " has no hero points");
            }
        }

        if (customerPoints == null || customerPoints.Length == 0)
        {
            Debug.LogError("Station " + name + " has no customer point set!");
        }

        List<Image> images = new List<Image>();
        images.AddRange(GetComponentsInChildren<Image>());

        foreach (Image image in images)
        {
            if (image.sprite != null && image.material.name != "MAT_SpriteEnvironment")
            {
                Debug.LogError("Station " + name + " has an image (" + image.sprite.name + ") that doesn't use MAT_SpriteEnvironment");
            }
        }
    }

    public virtual string clientIcon()
    {
        return "client";
    }

    public virtual string treatmentIcon()
    {
        return "treatment";
    }

    public virtual string simpleGameIcon()
    {
        return "simpleGame";
    }

    public void SetIsOutOfOrder(bool isBroken, List<Service> unavailableServices)
    {
        // The flag changes only when this station offers at least one of the listed services.
        // Otherwise it keeps its value, so a call with false and unrelated services does not clear
        // it.
        if (!parameters.ContainsAny(unavailableServices))
        {
            return;
        }
        IsOutOfOrder = isBroken;
    }
}
