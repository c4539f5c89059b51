/*
 * Runs a customer waiting at a bar station for a service. begin resolves the ordered service and
 * copies any requested products into this state's owed list, the customer and the shared
 * CoctailController list, then shows the balloon and subscribes to work and minigame events.
 * OnHeroStartsWorking takes matching products from the hero's inventory; once none are owed it may
 * launch a minigame, rewards quick service and freezes mood. OnHeroFinishedWorking reports the
 * consumed products and starts CustomerWorks, which plays the work animation and then chains into
 * CheckoutPoints to pop hearts, free the station and queue an exit. end unregisters every
 * listener.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;

using Dose = CoctailController.Dose;

public class BarCustomCheckoutState : CharacterState
{
    /// <summary>
    /// Shared by all instances and rewritten whenever a minigame is launched: MCount plus one when
    /// the MC flag is set, otherwise 1, so MCount 2 gives 3.
    /// </summary>
    public static int ChampagneNeededAmount;
    
    protected BarCustomCheckoutParams myParams;
    protected Service serviceAsked;
    protected Customer _customer;
    protected StartGameWithClient aGame;
    private int neededProducts;
    private bool anrgyExit;
    
    /// <summary>
    /// Products still owed to this customer; filled in begin and shrunk as the hero hands products
    /// over.
    /// </summary>
    private List<Product> needToGiveProducts = new List<Product>();
    /// <summary>
    /// Products handed over in the current interaction, kept until the hero finishes working so
    /// they can be reported as consumed.
    /// </summary>
    private List<Product> productsGivenOnInteraction = new List<Product>();
    /// <summary>
    /// Prefab name of the minigame this state launched, used to ignore failure events from other
    /// games.
    /// </summary>
    private string currentGamePlayedName;
    /// <summary>
    /// Static flag read in CustomerWorks; the blue bonus animation is chosen only when it is set on
    /// a bar level and the service is a BarCustomCheckout marked IsBlueDrink.
    /// </summary>
    public static bool BlueDrinkBonus;
    private TimedAnimation blueDrinkBonusAnim;

    private bool isBlueCocktail = false;

    public override void begin()
    {
        base.begin();

        myParams = baseParam as BarCustomCheckoutParams;
        _customer = _context as Customer;
        aGame = null;
        StationParameters param = _context.currentStation.parameters;

        serviceAsked = param.GetServiceByName(myParams.order.service.name);

        if (serviceAsked is OfficeCheckoutTreatment)
        {
        }
        else if (serviceAsked is ProductRequest)
        {
            ProductRequest request = serviceAsked as ProductRequest;
            
            // Filled only while empty, so a repeated begin keeps the remaining owed products
            // instead of adding the whole request again.
            if (needToGiveProducts.Count < 1)
            {
                needToGiveProducts.AddRange(request.products);
            }

            // The customer gets the same list instance, so later removals here are seen through
            // the customer too.
            _customer.CurrentAskingProducts = needToGiveProducts;

            GameEventSystem.Events.customerItemRequest.Invoke(_customer);

            // Each owed product is also added to the global CoctailController list, which
            // DecorGameButton reads to find the decorations customers want.
            foreach (var product in needToGiveProducts)
            {
                CoctailController.CurrentAskingProducts.Add(product);
            }
            if (request.ShouldRaiseCustomerHand)
            {
                _customer.OnSelected();
            }
        }

        _customer.CreateServiceBalloon(serviceAsked);

        // Listeners are registered under this state's context so that end can drop them all with a
        // single UnregisterFromAllEvents.
        using (GameEventSystem.Context(this))
        {
            var m_EventHolder = GameEventSystem.Events;
            m_EventHolder.workStarting.AddListener(OnHeroStartsWorking);
            m_EventHolder.workFinished.AddListener(OnHeroFinishedWorking);
            m_EventHolder.miniGameFailed.AddListener(OnMinigameFailed);
        }

        _customer.mood.SetStateToBeforeMoodDropping(param.beforeCustomerMoodDroppingDuration, param.customerMoodDroppingDuration);
        _customer.TestRequireHeroFlag = true;
        _customer.OnSelected();
    }

    void OnMinigameFailed(MiniGame game)
    {
        // Failures of minigames this state did not launch are ignored.
        if(game.name != currentGamePlayedName)
        {
            return;
        }
        // Hides mood and balloon and sets anrgyExit, which makes CheckoutPoints skip the heart
        // events.
        _customer.moodUI.canvasGroup.alpha = 0;
        _customer.Character.DestroyBalloon();
        anrgyExit = true;
        _customer.WithoutSMCPoints = true;
    }

    public override void end()
    {
        base.end();
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public override void OnDeselected()
    {

    }

    public override void OnSelected()
    {

    }

    protected void OnHeroStartsWorking(GameButton button)
    {
        // Reacts only to work on this customer's own station, and not while the customer is
        // already working.
        if (button != _customer.currentStation)
        {
            return;
        }

        if (_context.Character.work)
        {
            return;
        }
        
        HeroService heroService = serviceAsked as HeroService;

        if (serviceAsked is OfficeCheckoutTreatment)
        {
        }
        else if(serviceAsked is ProductRequest)
        {
            Hero hero = Hero.Instance;
            // Only products the hero actually holds from the request are considered; holding none
            // leaves the interaction untouched.
            List<Product> neededProducts = hero.Inventory.GetProducts((serviceAsked as ProductRequest).products);
            if(neededProducts.Count < 1)
            {
                return;
            }

            // Each held product that is still owed moves from the owed list to the given list and
            // leaves the shared cocktail list. With {A, B} owed and only A held, A moves and B
            // stays owed, so the balloon is updated and the method returns before any game, mood
            // or balloon-closing step.
            foreach (Product product in neededProducts)
            {
                if (needToGiveProducts.Contains(product))
                {
                    needToGiveProducts.Remove(product);
                    CoctailController.CurrentAskingProducts.Remove(product);
                    productsGivenOnInteraction.Add(product);
                }
            }

            // The hero's service combo grows only when the last owed product is delivered.
            if (needToGiveProducts.Count < 1)
            {
                hero.IncreaseServiceChainCombo();
            }
            else
            {
                _context.Character.UpdateServiceBalloonProducts(needToGiveProducts);
                serviceAsked.customerReceiveAnimation.StartPlayOn(_context.Character);
                return;
            }
        }
        
        serviceAsked.customerReceiveAnimation.StartPlayOn(_context.Character);
        _customer.Character.PlaySFX(heroService.onDeliveredSFX);

        if (heroService && heroService.HasGame())
        {
            aGame = new StartGameWithClient
            {
                customer = _customer,
                gameToStart = heroService.resultGame,
            };

            if (_customer.Parameters.MC)
            {
                ChampagneNeededAmount = _customer.Parameters.MCount + 1;
            }
            else
            {
                ChampagneNeededAmount = 1;
            }

            // The prefab name is stored so that OnMinigameFailed can match the failure to this
            // game.
            currentGamePlayedName = aGame.gameToStart.gamePrefab.name;
            aGame.Execute();
        }

        GameEventSystem.Events.heroStartedCustomerInteraction.Invoke(_customer);
        serviceAsked.customerReceiveAnimation.StartPlayOn(_context.Character);

        // Quick-service bonus: if the hero starts within quickServiceTime of the state's start,
        // mood rises once and the quickService event fires. Mood is frozen either way.
        if (timeInState < serviceAsked.quickServiceTime && !_context.Character.work)
        {
            _customer.mood.IncreaseMood(CustomerMood.MoodSource.Hero);
            GameEventSystem.Events.quickService.Invoke(_customer);
        }
        _customer.mood.FreezeMood();

        _context.Character.CloseBalloon();
        _customer.OnDeselected();
    }

    /// <summary>
    /// Coroutine started once nothing is owed. It marks the character as working and plays either
    /// the blue bonus animation or the service's work animation, or only stops the receive
    /// animation when the work animation has no positive duration. Afterwards it optionally raises
    /// mood, freezes it and starts CheckoutPoints.
    /// </summary>
    protected IEnumerator CustomerWorks(bool increaseMoodAfterWork = true)
    {
        _context.Character.work = true;

        BarCustomCheckout blueBottleService = serviceAsked as BarCustomCheckout;

        if (serviceAsked.customerWorkAnimation.duration > 0)
        {
            if (Singleton<LevelScheduler>.Instance.IsBar)
            {
                if (BlueDrinkBonus && blueBottleService != null)
                {
                    if (blueBottleService.IsBlueDrink)
                    {
                        // Once set, isBlueCocktail stays true for the rest of this state instance.
                        isBlueCocktail = true;
                    }
                }
            }

            var anim = (BlueDrinkBonus && isBlueCocktail) ? CoctailController.Instance.blueBottleBonusTimedAnimation : serviceAsked.customerWorkAnimation;
            GameEventSystem.Events.customerStartedWork.Invoke(new CustomerAndAnimation
            {
                animation = anim, 
                customer = _customer
            });

            // Dummies get the service's extra animation when it is a BarCustomCheckout, otherwise
            // the default value.
            var additionalAnimation = default(TimedAnimation);
            if (blueBottleService != null)
            {
                additionalAnimation = blueBottleService.AdditionalCustomerAnimation;
            }
            StartCoroutine(_customer.PlayDummiesAnim(anim, additionalAnimation));

            yield return anim.PlayOn(_context.Character);
        }
        else
        {
            yield return serviceAsked.customerReceiveAnimation.Stop(_context.Character);
        }

        _context.Character.work = false;

        if (increaseMoodAfterWork)
        {
            _customer.mood.IncreaseMood(CustomerMood.MoodSource.Station);
        }

        _customer.mood.FreezeMood();

        GameEventSystem.Events.customerFinishedWork.Invoke(_customer);
        StartCoroutine(CheckoutPoints());
    }

    IEnumerator CheckoutPoints()
    {
        // Fires one heart event per heart, each followed by a wait of oneHeartCheckoutDuration;
        // after an angry exit the waits still happen but no heart events fire, so 3 hearts take
        // three waits in both cases.
        int heartsToPop = _customer.mood.GetTotalHearts();
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.heartFliesToGUISFX, ScriptableObjectSingleton<GameParameters>.Instance.scoreAMG);
        for (int i = 0; i < heartsToPop; ++i)
        {
            if(!anrgyExit)
            {
                GameEventSystem.Events.customerHeartCheckedout.Invoke(_customer);
            }
            yield return new WaitForDurationInLevel(ScriptableObjectSingleton<GameParameters>.Instance.oneHeartCheckoutDuration);
        }

        // After the hearts the station is freed, queued states are cleared, the customer walks to
        // an exit point and an ExitState is queued; fake customers exit along the same path.
        GameEventSystem.Events.customerCheckout.Invoke(_customer);
        _customer.currentStation.FreeStation();
        _customer.ClearStateQueue();
        _customer.currentStation = null;

        MoveToParam moveToParam = new MoveToParam(Singleton<CustomerSpawner>.Instance.exitPoints);
        _customer.MoveTo(moveToParam);

        ELRENOR.Core.ParamForState<ExitState> param = new ELRENOR.Core.ParamForState<ExitState>();
        _customer.EnqueueStateParam(param);

        if (_customer.Character.fakeCustomersList.Count > 0)
        {
            _customer.DummisExit(moveToParam);
        }
    }

    protected void OnHeroFinishedWorking(GameButton button)
    {
        Station station = button as Station;
        
        // Ignores work finished on any object that is not this customer's station.
        if (!station || station != _context.currentStation)
        {
            return;
        }

        if (serviceAsked is OfficeCheckoutTreatment)
        {
        }
        else if(serviceAsked is ProductRequest)
        {
            // Given products are reported as consumed only now, and the list is cleared so they
            // are not reported twice.
            foreach (Product product in productsGivenOnInteraction)
            {
                GameEventSystem.Events.inventoryProductConsumed.Invoke(product);
            }
            productsGivenOnInteraction.Clear();
        }

        // When the launched game is a MiniGame, CustomerWorks does not raise mood after the work.
        bool startMiniGame = aGame != null && aGame.gameToStart.gamePrefab is MiniGame;

        // While products are still owed, the customer waits for another interaction instead of
        // starting work.
        if (needToGiveProducts.Count > 0)
        {
            return;
        }

        StartCoroutine(CustomerWorks(!startMiniGame));
    }

    public override void update(float deltaTime)
    {
        // A dead mood hands control to OnMoodDeadWhileAsking and skips the base update.
        if (_customer.mood.IsDead())
        {
            _customer.OnMoodDeadWhileAsking();
            return;
        }
        base.update(deltaTime);
    }
}
