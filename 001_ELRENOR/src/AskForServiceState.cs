/*
 * Runs a customer's wait for a service at their current station. begin finds the ordered service
 * in the station's parameters, shows its balloon and, for product requests, publishes the products
 * still missing. It then subscribes to the hero's workStarting and workFinished events.
 * OnHeroStartsWorking takes matching products from the hero's inventory; once nothing is missing
 * it plays the receive animation, may start a game and freezes mood. OnHeroFinishedWorking then
 * reports the delivered products as consumed and runs CustomerWorks, which ends by validating the
 * order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Prime31.StateKit;
using ELRENOR;

public class AskForServiceParam : ELRENOR.Core.ParamForState<AskForServiceState>
{
    public CustomerParameters.Order order;

    public AskForServiceParam( CustomerParameters.Order order ) : base()
    {
        this.order = order;
    }
}

public class AskForServiceState : CharacterState
{
    protected AskForServiceParam myParams;

    protected Service serviceAsked;

    protected Customer _customer;

    protected StartGameWithClient aGame;

    /// <summary>
    /// Products of a product request not yet handed over. The list is filled from the request and
    /// shrinks as the hero delivers matching items.
    /// </summary>
    private List<Product> needToGiveProducts = new List<Product>();
    /// <summary>
    /// Products taken from the hero during the current interaction. They are held until
    /// workFinished and only then reported as consumed from the inventory.
    /// </summary>
    private List<Product> productsGivenOnInteraction = new List<Product>();

    public AskForServiceState() : base() { }

    public override void begin()
    {
        base.begin();
        myParams = baseParam as AskForServiceParam;
        _customer = _context as Customer;
        aGame = null;

        StationParameters stationParams = _context.currentStation.parameters;

        serviceAsked = stationParams.GetServiceByName( myParams.order.service.name );

        ProductRequest productRequest = serviceAsked as ProductRequest;
        if ( productRequest ) {
            // The list is filled only when it is empty. If this state object is begun again,
            // earlier partial deliveries are kept instead of asking for every product again.
            if ( needToGiveProducts.Count < 1 ) {
                needToGiveProducts.AddRange( productRequest.products );
            }
            _customer.CurrentAskingProducts = needToGiveProducts;
            GameEventSystem.Events.customerItemRequest.Invoke( _customer );

            if (productRequest.ShouldRaiseCustomerHand)
            {
                _customer.OnSelected();
            }
        }
        _customer.CreateServiceBalloon( serviceAsked );
        // Listeners are registered with this state as context, the same key that end passes to
        // UnregisterFromAllEvents.
        using ( GameEventSystem.Context( this ) ) {
            var e = GameEventSystem.Events;
            e.workStarting.AddListener( OnHeroStartsWorking );
            e.workFinished.AddListener( OnHeroFinishedWorking );
        }
        _customer.mood.SetStateToBeforeMoodDropping( stationParams.beforeCustomerMoodDroppingDuration, stationParams.customerMoodDroppingDuration );
        StartCoroutine(_customer.AddPhoneProp());
    }

    public void CheckMoodIncrease()
    {
        // timeInState counts milliseconds, so quickServiceTime is compared in milliseconds. For
        // example, with a value of 3000, a start within 3 s on a customer that is not already
        // working earns one mood point and a quickService event.
        if ( timeInState < serviceAsked.quickServiceTime && !_context.Character.work ) {
            _customer.mood.IncreaseMood( CustomerMood.MoodSource.Hero, 1 );
            GameEventSystem.Events.quickService.Invoke( _customer );
        }
    }

    public override void end()
    {
        _customer.RemovePhoneProp();
        base.end();

        GameEventSystem.UnregisterFromAllEvents( this );
    }

    public override void OnDeselected()
    { }
    public override void OnSelected()
    { }

    protected void OnHeroStartsWorking( GameButton button )
    {
        // Work events are global, so only work started on this customer's own station is handled.
        if ( button != _customer.currentStation ) {
            return;
        }
        if ( _context.Character.work ) { // Already working on a Customer
            return;
        }
        
        HeroService heroService = serviceAsked as HeroService;

        ProductRequest productRequest = serviceAsked as ProductRequest;
        if ( productRequest ) {
            var hObj = Hero.Instance;
            // GetProducts returns, in request order, the requested products the inventory holds.
            // An empty result means the hero brought nothing useful: the call returns early and
            // mood is not frozen.
            List<Product> outProducts = hObj.Inventory.GetProducts( productRequest.products );
            if ( outProducts.Count < 1 ) {
                return;
            }

            ELRENOR.SFXSingletonPlayer.StaticPlay( _customer.Character.voicePack.receiveProduct, ScriptableObjectSingleton<GameParameters>.Instance.customerAMG );
            // Only products that are still missing count. For example, needing [A, B] while
            // holding A leaves needToGiveProducts as [B] and productsGivenOnInteraction as [A].
            foreach ( Product p in outProducts ) {
                if ( needToGiveProducts.Contains( p ) ) {
                    needToGiveProducts.Remove( p );
                    productsGivenOnInteraction.Add( p );
                }
            }

            // A partial delivery updates the balloon to show the remaining products and returns
            // early. The game, mood freeze and balloon close are skipped, so the customer keeps
            // asking.
            if ( needToGiveProducts.Count < 1 ) {
                hObj.IncreaseServiceChainCombo();
            } else {
                _context.Character.UpdateServiceBalloonProducts( needToGiveProducts );
                serviceAsked.customerReceiveAnimation.StartPlayOn( _context.Character );
                return;
            }
        }
        serviceAsked.customerReceiveAnimation.StartPlayOn( _context.Character );

        // heroService is null when the service is not a HeroService, so the delivered sound is
        // played only for one.
        if ( heroService ) {
            _customer.Character.PlaySFX( heroService.onDeliveredSFX );
        }

        // A hero service with a game starts that game for this customer and listens for
        // miniGameFailed, which is handled like mood death.
        if ( heroService && heroService.HasGame() ) {
            aGame = new StartGameWithClient() { customer = _customer, gameToStart = heroService.resultGame };
            aGame.Execute();
            using ( GameEventSystem.Context( this ) ) {
                GameEventSystem.Events.miniGameFailed.AddListener( MinigameFailed );
            }
        }

        GameEventSystem.Events.heroStartedCustomerInteraction.Invoke( _customer );

        serviceAsked.customerReceiveAnimation.StartPlayOn( _context.Character );

        CheckMoodIncrease();
        _customer.mood.FreezeMood();
        _context.Character.CloseBalloon(false);
    }

    private void MinigameFailed( MiniGame game )
    {
        _customer.OnMoodDeadWhileAsking( false, false );
    }

    /// <summary>
    /// Sets the customer's work flag for its whole run. CheckMoodIncrease and OnHeroStartsWorking
    /// read that flag to skip a customer who is already working.
    /// </summary>
    protected IEnumerator CustomerWorks( bool increaseMoodAfterWork = true )
    {
        _context.Character.work = true;

        // A work animation with zero duration skips the customerStartedWork event and only waits
        // for the receive animation to stop.
        if ( serviceAsked.customerWorkAnimation.duration > 0 ) {
            GameEventSystem.Events.customerStartedWork.Invoke( new CustomerAndAnimation() { animation = serviceAsked.customerWorkAnimation, customer = _customer} );
            yield return serviceAsked.customerWorkAnimation.PlayOn( _context.Character );
        } else {
            yield return serviceAsked.customerReceiveAnimation.Stop( _context.Character );
        }

        _context.Character.work = false;

        if ( increaseMoodAfterWork ) {
            _customer.mood.IncreaseMood( CustomerMood.MoodSource.Station, 1 );
        }
        _customer.mood.FreezeMood();

        GameEventSystem.Events.customerFinishedWork.Invoke( _customer );


        _customer.ValidateCurrentOrder(0);
    }

    protected void OnHeroFinishedWorking( GameButton button )
    {
        Station station = button as Station;
        // Only workFinished on this customer's current station is handled; buttons that are not a
        // Station are ignored.
        if ( !station || station != _context.currentStation ) {
            return;
        }
        // Delivered products are reported as consumed only after the hero finishes. The list is
        // then cleared so they are not reported twice.
        if ( serviceAsked as ProductRequest is ProductRequest ) {
            foreach ( Product product in productsGivenOnInteraction ) {
                GameEventSystem.Events.inventoryProductConsumed.Invoke( product );
            }
            productsGivenOnInteraction.Clear();
        }

        bool increaseMood = !( aGame != null && aGame.gameToStart.gamePrefab is MiniGame );

        // While products are still missing, the customer waits for another delivery and
        // CustomerWorks does not start.
        if ( needToGiveProducts.Count > 0 ) {
            return;
        }

        StartCoroutine( CustomerWorks( increaseMood ) );
    }

    public override void update( float deltaTime )
    {
        // Mood death overrides everything else, and base.update is skipped, so timeInState stops
        // advancing.
        if ( _customer.mood.IsDead() ) {
            _customer.OnMoodDeadWhileAsking( false, false );
            return;
        }
        base.update( deltaTime );
    }
}
