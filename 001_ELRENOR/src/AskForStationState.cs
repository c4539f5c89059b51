/*
 * Keeps a seated customer asking to be sent to a station that matches their order. begin picks the
 * best available matching station, shows its balloon, subscribes to click events and starts the
 * mood timers. While the balloon is up, update switches the balloon sprite whenever the best
 * station changes. With the customer's hand up, clicking a free matching station sends them there
 * and clicking an occupied matching station tries a swap. Any other station blinks an error.
 * GoToStation frees the old station, reserves the new one, queues the order and moves there.
 */
using UnityEngine;


using Prime31.StateKit;
using ELRENOR;

public class AskForStationParam : ELRENOR.Core.ParamForState<AskForStationState>
{
    public CustomerParameters.Order order;

    public AskForStationParam( CustomerParameters.Order order ) : base()
    {
        this.order = order;
    }
}

/// <summary>
/// Customer state when he has a table and is waiting for a mood recovering before choosing another one to station.
/// </summary>
public class AskForStationState : CharacterState
{
    protected AskForStationParam myParams;

    protected Customer _customer;

    protected Station currentStationAsked;

    /// <summary>
    /// Guards OnSelected so selection runs only once until the customer is deselected.
    /// </summary>
    protected bool selected = false;

    public AskForStationState() : base() { }

    /// <summary>
    /// Looks for a station that matches an order and allows interaction with customerg.
    /// </summary>
    public override void begin()
    {
        base.begin();
        myParams = baseParam as AskForStationParam;
        _customer = _context as Customer;
        currentStationAsked = Station.GetBestAvailableStationWithParameters( myParams.order.station );

        PrepareCustomer();

        // Mood timings come from the station the customer occupies now, not from the station being
        // asked for.
        StationParameters stationParams = _context.currentStation.parameters;
        _customer.mood.SetStateToBeforeMoodDropping( stationParams.beforeCustomerMoodDroppingDuration, stationParams.customerMoodDroppingDuration );
        StartCoroutine(_customer.AddPhoneProp());
    }

    /// <summary>
    /// Station asked and click customer management.
    /// </summary>
    protected virtual void PrepareCustomer()
    {
        // The automatic variant overrides this method and skips both the balloon and these click
        // subscriptions.
        selected = false;
        _customer.CreateStationBalloon( currentStationAsked.parameters );
        _customer.SetLookAtCamera();

        using ( GameEventSystem.Context( this ) ) {
            var e = GameEventSystem.Events;
            e.gameButtonClicked.AddListener( OnGameButtonClicked );
            e.stationClicked.AddListener( StationClicked );
            e.stationBalloonClicked.AddListener( OnBalloonClicked );
        }
    }

    public override void end()
    {
        base.end();
        // Deselecting in end ensures that leaving this state always drops the customer's
        // selection.
        OnDeselected();

        GameEventSystem.UnregisterFromAllEvents( this );
        _customer.RemovePhoneProp();
    }

    private void OnGameButtonClicked( GameButton gameButton )
    {
        // Station clicks are handled by StationClicked; a click on any other button deselects the
        // customer.
        if ( gameButton is Station ) {
            return;
        }
        OnDeselected();
    }

    private void OnBalloonClicked( Customer aCustomer )
    {
        
        // Station parameters can block balloon clicks for this customer entirely.
        if (currentStationAsked.parameters.blockCustomerClick)
        {
            return;
        }

        if ( aCustomer == _customer ) {
            OnSelected();
        } else if ( _customer.handUp ) {
            OnDeselected();
        }
    }

    protected void StationClicked( Station station )
    {
        if ( station.GetOccupant() == _customer ) {
            OnSelected();
        } else if ( _customer.handUp ) {
            OnDeselected();
            // Parameters are compared by reference to the order's station. A free matching station
            // takes the customer, an occupied one prompts a swap with its occupant, and a failed
            // swap or a wrong station blinks an error.
            if ( station.IsFree() && station.parameters == myParams.order.station ) {
                GoToStation( station );
            } else if ( station.IsOccupied() && station.parameters == myParams.order.station ) {
                if ( !Customer.TryToSwapCustomersStations( _customer, station.GetOccupant() ) ) {
                    station.ErrorBlink();
                }
            } else {
                station.ErrorBlink();
            }
        }
    }

    public void GoToStation( Station station )
    {
        // The current heart is refilled and mood is frozen before the customer leaves for the new
        // station.
        _customer.mood.RefillCurrentHeart();
        _customer.mood.FreezeMood();
        OnGotoStation();
        // Order matters here. The old station is freed before the new one is reserved and
        // currentStation is reassigned. The current order's state is queued before the switch to
        // the move state.
        _customer.currentStation.FreeStation();
        station.ReserveStation( _customer );
        _customer.currentStation = station;
        _context.EnqueueStateParam( _customer.GetCurrentOrderParam() );
        MoveToParam moveParams = new MoveToParam( station );
        _machine.changeState( moveParams );
    }

    protected virtual void OnGotoStation()
    {
        // timeInState is in milliseconds, so assigning the customer within timeForQuickAssign of
        // entering this state fires quickAssign.
        if ( timeInState < ScriptableObjectSingleton<GameParameters>.Instance.timeForQuickAssign ) {
            GameEventSystem.Events.quickAssign.Invoke( _customer );
        }
        _customer.Character.PlaySFX( _customer.Character.voicePack.sendCustomerToStation );
    }

    public override void OnDeselected()
    {
        selected = false;
        _customer.OnDeselected();
    }

    public override void OnSelected()
    {
        if ( !_customer.Clickable ) {
            return;
        }
        if ( selected ) {
            return;
        }
        selected = true;
        _customer.OnSelected();
        Hero.Instance.aCustomerIsSelected = true;
    }

    public override void update( float deltaTime )
    {
        // Mood death first deselects the customer, then hands over to the customer's mood-dead
        // handling.
        if ( _customer.mood.IsDead() ) {
            OnDeselected();
            _customer.OnMoodDeadWhileAsking( false, false );
        } else if ( _customer.Character.HasBalloon() ) {
            // Re-evaluated each update, so the balloon follows the best matching station as
            // availability changes.
            Station bestStation = Station.GetBestAvailableStationWithParameters( myParams.order.station );
            if ( bestStation != currentStationAsked ) {
                currentStationAsked = bestStation;
                _customer.Character.GetBalloon().ChangeBalloonDisplayedSprite( currentStationAsked.parameters.balloonSprite );
            }
        }
 
        base.update( deltaTime );
    }
}
