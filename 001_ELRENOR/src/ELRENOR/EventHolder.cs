using UnityEngine.Events;

namespace ELRENOR
{
    /// <summary>
    /// The EventHolder containes all event used in the project in it.
    /// see BaseEvent.cs to see all available event types
    /// </summary>
    public class EventHolder
    {
        /// <summary>
        /// Each EventHolder instance creates its own event objects, so an emitter and its listeners
        /// must reach the same holder instance or they never meet. These first fields are readonly,
        /// so the object a listener registered on cannot be swapped out.
        /// </summary>
        public readonly ShakeEvent cameraShake = new ShakeEvent();
        public readonly GameEvent<SmcToken> SmcValueUpdateEvent = new GameEvent<SmcToken>();

        /// <summary>
        /// This event stops all ongoing camera shake
        /// </summary>
        public readonly GameEvent cameraStopShake = new GameEvent();
        /// <summary>
        /// OnCustomerSmcScore and OnEventSmcScore are separate events with different payloads,
        /// Customer and PhoneObjective, and a listener on one is never called by the other.
        /// </summary>
        public readonly GameEvent<Customer> OnCustomerSmcScore = new GameEvent<Customer>();
        public readonly GameEvent<PhoneObjective> OnEventSmcScore = new GameEvent<PhoneObjective>();
        public readonly GameEvent<BaseObjective> OnSmcScoreObjectiveCompletion = new GameEvent<BaseObjective>();
        public readonly GameEvent<SmcParticleDestination> SmcParticleSpawn = new GameEvent<SmcParticleDestination>();
        /// <summary>
        /// SmcParticleReachedScore has no payload, so its PayloadType is void and the inspector
        /// lists it with the parameterless events, not next to SmcParticleSpawn.
        /// </summary>
        public readonly GameEvent SmcParticleReachedScore = new GameEvent();


        /// <summary>
        /// This event is called when the customer reached his destination and disappeared inside the station
        /// </summary>
        public readonly GameEvent<Station> CustomerLeaveStation = new GameEvent<Station>();
        /// <summary>
        /// UnblockStation shares the Station payload with CustomerLeaveStation and
        /// CustomerLeaveWaitingStaion, so all three appear together when the inspector filters by
        /// Station.
        /// </summary>
        public readonly GameEvent<Station> UnblockStation = new GameEvent<Station>();

        /// <summary>
        /// This event is called when the customer reached his destination and disappeared inside the station
        /// </summary>
        public readonly GameEvent<Station> CustomerLeaveWaitingStaion = new GameEvent<Station>();

        /// <summary>
        /// This event is called when the customer reached a new SMC tier
        /// </summary>
        public readonly GameEvent<SmcTier> OnTierLevelReached = new GameEvent<SmcTier>();

        /// <summary>
        /// This event is called when the customer reached the angry level and will rage quit
        /// </summary>
        public readonly GameEvent<Customer> OnCustomerRageQuit = new GameEvent<Customer>();

        /// <summary>
        /// This event is called when the player taps the any button
        /// </summary>
        public readonly GameEvent<GameButton> OnAnyGamebuttonClick = new GameEvent<GameButton>();

        /// <summary>
        /// This event is invoked when a confetti particle with a delay needs to be shown
        /// </summary>
        public readonly GameEvent ConfettiParticleSpawn = new GameEvent();
        /// <summary>
        /// Unlike ConfettiParticleSpawn above, this one carries a Vector3. The two are separate
        /// events, and raising one does not raise the other.
        /// </summary>
        public readonly GameEvent<UnityEngine.Vector3> ConfettiRainParticleSpawn = new GameEvent<UnityEngine.Vector3>();
        #region Localization

        // called after localization data is downloaded from Parse -- update our in-game storage
        public readonly GameEvent localizationLoaded = new GameEvent();
        // called after news/languages are selected (with or without downloading data) to affect ingame language
        public readonly GameEvent localizationChanged = new GameEvent();
        public readonly GameEvent photoShootCompleted = new GameEvent();
        #endregion

        /// <summary>
        /// All four profile events carry a bare int. IntEvent derives from GameEvent&lt;int&gt;, so
        /// its PayloadType is int.
        /// </summary>
        public readonly IntEvent onProfileSelected = new IntEvent();
        public readonly IntEvent onProfileDeleted = new IntEvent();
        public readonly IntEvent onProfileCreated = new IntEvent();
        public readonly IntEvent onProfileRenamed = new IntEvent();

        /// <summary>
        /// This event is called when the paywall has been showed to the player
        /// </summary>
        public GameEvent OnPaywallShowed = new GameEvent();

        /// <summary>
        /// From OnPaywallShowed onward the fields are not readonly. Assigning a new event object to
        /// one would strand the listeners already registered on the old object.
        /// </summary>
        public GameEvent OnPaywallClosed = new GameEvent();

        /// <summary>
        /// This event is called when the game starts and one has been selected to start on
        /// </summary>
        public StringEvent gameIntroStarted = new StringEvent();
        /// <summary>
        /// This event is called when the last cinematic finishes, it is one of the situations in which an app can get a review.
        /// </summary>
        public GameEvent gameIntroFinished = new GameEvent();

        /// <summary>
        /// OnSnapgramPostUnlocked carries a LevelBalancing, while the Twinkle and Storybook unlocks
        /// below carry a string, so one receiver method cannot serve all three.
        /// </summary>
        public GameEvent<LevelBalancing> OnSnapgramPostUnlocked = new GameEvent<LevelBalancing>();
        public StringEvent OnTwinkleChatUnlocked = new StringEvent();
        public StringEvent OnStorybookPostUnlocked = new StringEvent();
        /// <summary>
        /// GameEvent&lt;string&gt; and StringEvent both report string as PayloadType, so these
        /// analytics events sit in the same inspector group as the StringEvent fields.
        /// </summary>
        public GameEvent<string> snapgramAnalytics = new GameEvent<string>();
        public GameEvent<string> storybookAnalytics = new GameEvent<string>();
        public GameEvent<string> twinkleAnalytics = new GameEvent<string>();

        /// <summary>
        /// This is not the same event as localizationChanged, which takes no payload. This one
        /// carries a string array, and the two keep separate listener lists.
        /// </summary>
        public StringArrayEvent onLocalizationChange = new StringArrayEvent();

        /// <summary>
        /// This event is called when a mistake hs been made on a game button
        /// </summary>
        public GameButtonEvent heroMistake = new GameButtonEvent();

        /// <summary>
        /// This event is in all phases of movement
        /// </summary>
        public CharacterDestinationEvent heroStartsMoving = new CharacterDestinationEvent();
        /// <summary>
        /// heroStartsMoving, heroArrivedAtDestination and heroStoppedMoving share one event type,
        /// so a single handler signature fits all three.
        /// </summary>
        public CharacterDestinationEvent heroArrivedAtDestination = new CharacterDestinationEvent();
        public CharacterDestinationEvent heroStoppedMoving = new CharacterDestinationEvent();
        /// <summary>
        /// heroArrivdAtPoint is a separate event with a MoveToParam payload, and raising
        /// heroArrivedAtDestination never reaches its listeners.
        /// </summary>
        public GameEvent<MoveToParam> heroArrivdAtPoint = new GameEvent<MoveToParam>();
        /// <summary>
        /// This event indicates that the player has clicked on a station
        /// </summary>
        public StationEvent stationClicked = new StationEvent();

        // Cinematic pause state
        public GameEvent<bool> cinematicPause = new GameEvent<bool>();
        // Charlie afk state
        public GameEvent<bool> charlieAfkState = new GameEvent<bool>();

        /// <summary>
        /// event when a bar object is finished and should goal
        /// </summary>
        public GameEvent<int> barStockObjectiveEvent = new GameEvent<int>();

        /// <summary>
        /// event when the lift has reached the destiantion
        /// </summary>
        public GameEvent<int> liftTravelObjective = new GameEvent<int>();

        /// <summary>
        /// cocktailCreated carries the cocktail type. cocktailCreatedAchievement further down is a
        /// separate event with no payload.
        /// </summary>
        public GameEvent<CoctailController.CoctailType> cocktailCreated = new GameEvent<CoctailController.CoctailType>();


        /// <summary>
        /// EVENTS FOR NEW DECO STATION
        /// </summary>
        public GameEvent<DecorGameButton.DecoButtonType> decoApplied = new GameEvent<DecorGameButton.DecoButtonType>();

        // 1 - Customer balloon / station
        public CustomerEvent stationBalloonClicked = new CustomerEvent();

        // 2 - Customer baloon / service ( corresponds to minigame or call after minigame )
        public CustomerEvent serviceBalloonClicked = new CustomerEvent();

        /// <summary>
        /// This event is called a product has been clicked. Will force producing such product
        /// </summary>
        public ProductClicked productClicked = new ProductClicked();

        /// <summary>
        /// Used to control a button which has produced, set to spent and give back its slot on the inventory
        /// </summary>
        public GameEvent<ProductButton> productButtonConsumed = new GameEvent<ProductButton>();

        /// <summary>
        /// Used to control when and cook, cocktail or any other compound is consumed by the player.
        /// </summary>
        public GameEvent<CompoundAssembler> compoundConsumed = new GameEvent<CompoundAssembler>();

        public IngredientClicked ingredientClicked = new IngredientClicked();


        /// <summary>
        /// This event is called when a cooker has been selected. This event us used by the tutorial to check if the player did correctly her job
        /// </summary>
        public CookerClicked cookerClicked = new CookerClicked();

        /// <summary>
        /// This event is called when the item icon is clicked on the cooker assembler. it is used for the tutorial hint of consuming the product on the assembler
        /// </summary>
        public SelfCookingItemButtonEvent selfCookingItemButtonPressed = new SelfCookingItemButtonEvent();

        /// <summary>
        /// This event is called when a self cooking call has started
        /// </summary>
        public SelfCookingItemButtonEvent selfCookingStarted = new SelfCookingItemButtonEvent();

        /// <summary>
        /// This event is used for details addon to implement beyond the slot itself, not being called from slot.cs
        /// </summary>
        public RestockClicked restockClicked = new RestockClicked();
        public RestockEvent restock = new RestockEvent();

        /// <summary>
        /// This event is used for details addon to implement beyond the slot itself, not being called from slot.cs
        /// </summary>
        public ItemButtonEvent restockItemButton = new ItemButtonEvent();

        /// <summary>
        /// This event is used for the tutorial to controll the restock ititem 
        /// </summary>
        public ItemButtonRestockEvent restockCount = new ItemButtonRestockEvent();

        /// <summary>
        /// consumeItem shares ItemButtonEvent with restockItemButton, so handlers for either must
        /// accept the same argument, yet each keeps its own listeners.
        /// </summary>
        public ItemButtonEvent consumeItem = new ItemButtonEvent();

        /// <summary>
        /// This event is called when some work ( cook etc...) is begining. The intent is to enable some tutorial features
        /// </summary>
        public GameButtonEvent workStarting = new GameButtonEvent();

        /// <summary>
        /// This event is called once some work is finished (product produced)
        /// </summary>
        public GameButtonEvent workFinished = new GameButtonEvent();

        /// <summary>
        /// Event is invoked when the step of a compound has been completed
        /// </summary>
        public CompoundStepEvent compoundStepFinished = new CompoundStepEvent();

        /// <summary>
        /// Event is called when a step of a compound is overed by the player. 
        /// </summary>
        public CompoundStepEvent compoundStep = new CompoundStepEvent();

        /// <summary>
        /// This event is called when a compound has been started for the first time
        /// </summary>
        public CompoundStepEvent compoundFirstStep = new CompoundStepEvent();

        /// <summary>
        /// This event is called by the compoundPerformer when the player actually started the assembling
        /// </summary>
        public CompoundAsemblerEvent compoundStarting = new CompoundAsemblerEvent();
        /// <summary>
        /// This event is called when a compound cancellation has been started
        /// </summary>
        public CompoundAsemblerEvent compoundCancelled = new CompoundAsemblerEvent();

        /// <summary>
        /// This event is called when all compounds have been cancelled by the player
        /// </summary>
        public GameEvent allCompoundsCancelled = new GameEvent();

        /// <summary>
        /// Event when player is lootin something with drag and drop
        /// </summary>
        public LootEvent loot = new LootEvent();
        /// <summary>
        /// decay and cookingItemReady reuse the LootEvent type of loot but are separate events with
        /// their own listeners.
        /// </summary>
        public LootEvent decay = new LootEvent();
        public LootToInventoryEvent lootToInventory = new LootToInventoryEvent();
        public LootEvent cookingItemReady = new LootEvent();
        /// <summary>
        /// gameButtonClicked is separate from OnAnyGamebuttonClick near the top, which is a
        /// GameEvent&lt;GameButton&gt;. Each has its own listener list.
        /// </summary>
        public GameButtonEvent gameButtonClicked = new GameButtonEvent();

        public GameEvent vaultNeedsRestock = new GameEvent();

        public GameEvent restartLevel = new GameEvent();
        #region InventoryEvents
        public InventoryEvent inventoryCreated = new InventoryEvent();
        public InventorySlotEvent productAddedToInventory = new InventorySlotEvent();
        public InventorySlotEvent slotReservedInInventory = new InventorySlotEvent();
        public GameEvent<TrayItem> removeTrayItemClick = new GameEvent<TrayItem>();
        /// <summary>
        /// productComsumed is a GameEvent&lt;Inventory.Slot&gt;, so its PayloadType is
        /// Inventory.Slot. Inspector filtering groups it there rather than with the
        /// InventorySlotEvent fields.
        /// </summary>
        public GameEvent<Inventory.Slot> productComsumed = new GameEvent<Inventory.Slot>();

        public InventorySlotEvent productRemovedFromInventory = new InventorySlotEvent();
        public InventorySlotEvent productDestroyedInInventory = new InventorySlotEvent();
        public InventorySlotEvent slotPreviewChanged = new InventorySlotEvent();
        //this is actually fired by the drag'n'drop system
        public ProductEvent inventoryFull = new ProductEvent();
        #endregion //inventory events
        #region CustomerEvents
        /// <summary>
        /// This event is fired when a customer is about to spawn
        /// </summary>
        public CustomerSpawnEvent spawnCustomer = new CustomerSpawnEvent();
        /// <summary>
        /// This uses the same CustomerSpawnEvent type as spawnCustomer but is a separate event, so
        /// handlers for spawnCustomer are not run by it.
        /// </summary>
        public CustomerSpawnEvent findPersistentCustomer = new CustomerSpawnEvent();
        /// <summary>
        /// This event is fired when a customer gameObject is instantiated
        /// </summary>
        public CustomerEvent customerSpawned = new CustomerEvent();
        public CustomerEvent customerExit = new CustomerEvent();

        public CustomerEvent heroStartedCustomerInteraction = new CustomerEvent();

        public CustomerTimedEvent customerStartedWork = new CustomerTimedEvent();
        public CustomerEvent customerFinishedWork = new CustomerEvent();

        #endregion
        #region LevelEvents
        /// <summary>
        /// startOfShift, levelLoaded and levelReady share the LevelCompositionEvent type, while
        /// endOfShift carries no payload.
        /// </summary>
        public LevelCompositionEvent startOfShift = new LevelCompositionEvent();
        public GameEvent endOfShift = new GameEvent();
        /// <summary>
        /// This event is called when the player finished the level and the time came to bonus the player for a clean station
        /// </summary>
        public GameEvent cleanBonusCheck = new GameEvent();
        public GameEvent levelFinished = new GameEvent();
        /// <summary>
        /// onResultScreen and the first-completion events share LevelBalancingEvent, so one handler
        /// signature fits all of them.
        /// </summary>
        public LevelBalancingEvent onResultScreen = new LevelBalancingEvent();
        public LevelBalancingEvent levelCompletedForTheFirstTime = new LevelBalancingEvent();
        public LevelBalancingEvent levelCompletedWithThreeStarsForTheFirstTime = new LevelBalancingEvent();
        public GameEvent levelLeft = new GameEvent();
        public GameEvent openShop = new GameEvent();
        public GameEvent shopTutorialPassed = new GameEvent();
        public GameEvent shopBuyPopupClosed = new GameEvent();
        public GameEvent startOfShop = new GameEvent();
        public GameEvent closeOfShop = new GameEvent();
        public GameEvent shoppingFinished = new GameEvent();


        /// <summary>
        /// minigameCircleSpin passes a float. FloatEvent derives from GameEvent&lt;float&gt;, so it
        /// lists alongside pauseMenuChangeSize and mouseUpgrade.
        /// </summary>
        public GameEvent<float> minigameCircleSpin = new GameEvent<float>();
        public GameEvent mapQuitSkipEnable = new GameEvent();

        /// <summary>
        /// This event is called when the player finished the level and the results are shown, when the player presses the continue button on the end of shift screen.
        /// </summary>
        public GameEvent endOfShiftContinuePressed = new GameEvent();
        /// <summary>
        /// This event is called on the end of the level.
        /// </summary>
        public GameEvent onClearLevel = new GameEvent();


        /// <summary>
        /// animaticEnd and animaticStart take no payload. animaticFinished in the Cinematics region
        /// is a different event that carries AnimaticEventData.
        /// </summary>
        public GameEvent animaticEnd = new GameEvent();
        public GameEvent animaticStart = new GameEvent();

        #endregion
        #region InventoryEvents
        /// <summary>
        /// Invoked when the player sells a purchased item
        /// </summary>
        public ProductEvent inventoryProductConsumed = new ProductEvent();

        public LevelBalancingEvent firstResultUnlocking = new LevelBalancingEvent();
        public LevelBalancingEvent firstResultPlayed = new LevelBalancingEvent();

        #endregion //inventory events

        #region LevelsEvents

        /// <summary>
        /// This event is invoked before a level has been loaded
        /// </summary>
        public LocationEvent startingLocationLoad = new LocationEvent();
        #endregion

        #region

        /// <summary>
        /// pauseAnimatic and resumeAnimatic are separate parameterless events. cinematicPause
        /// carries a pause flag as a bool instead and is a different event again.
        /// </summary>
        public GameEvent pauseAnimatic = new GameEvent();
        public GameEvent resumeAnimatic = new GameEvent();

        #endregion //LevelsEvents

        #region CustomerEvents

        // Called when a customer call item request.
        // Behaviour for ItemRequest minigame should be defined on this event
        public GameEvent<Customer> customerItemRequest = new GameEvent<Customer>();

        /// <summary>
        /// This event is called when a customer is selected.
        /// go to line on idle or line on selected
        /// </summary>
        public CustomerEvent quickAction = new CustomerEvent();
        public CustomerEvent quickService = new CustomerEvent();
        /// <summary>
        /// This event is called when the customer is not seated but has made a order to the player
        /// </summary>
        public CustomerEvent quickAssign = new CustomerEvent();
        /// <summary>
        /// customerSelected and customerDeselected are separate events, so a listener tracking the
        /// selection has to subscribe to both.
        /// </summary>
        public CustomerEvent customerSelected = new CustomerEvent();
        public CustomerEvent customerDeselected = new CustomerEvent();
        public CustomerEvent customerCheckout = new CustomerEvent();
        public CustomerEvent customerLeavesCheckout = new CustomerEvent();
        /// <summary>
        /// This event is called when the player has completed the nighttime activity "cleaning the station for the next day"
        /// </summary>
        public GameEvent<UnityEngine.Vector3> trashCleanBonus = new GameEvent<UnityEngine.Vector3>();
        /// <summary>
        /// This event is called when the customer is stating of checkout, to calculate the combo.
        /// </summary>
        public IntEvent checkoutComboEvent = new IntEvent();

        /// <summary>
        /// This event is called when a series of orders are served in a row with no dropped service, used to compute the extra points.
        /// </summary>
        public IntEvent serviceChainCombo = new IntEvent();

        /// <summary>
        /// scoreChanged, checkoutComboEvent and serviceChainCombo are IntEvents, and
        /// miniGameSuccess is a GameEvent&lt;int&gt;. All four report int as PayloadType and share
        /// an inspector group.
        /// </summary>
        public IntEvent scoreChanged = new IntEvent();

        /// <summary>
        /// Called by the CustomerController everytime a customer mood is increased
        /// </summary>
        public CustomerEvent moodIncreased = new CustomerEvent();
        /// <summary>
        /// Called by the CustomerController everytime a customer mood is decreased
        /// </summary>
        public CustomerEvent moodDecreased = new CustomerEvent();
        /// <summary>
        /// Called by the CustomerController when a customer becomes golden
        /// </summary>
        public CustomerEvent customerBecomesGolden = new CustomerEvent();

        public CustomerEvent customerHeartCheckedout = new CustomerEvent();
        /// <summary>
        /// Called by the CustomerController when a customer has been served and is leaving
        /// </summary>
        public CustomerEvent customerStartedMoving = new CustomerEvent();

        /// <summary>
        /// Called by the DiRayFullCupTwinkle when the heart reaches the max
        /// </summary>
        public GameEvent<float> checkoutHeartReachedScore = new GameEvent<float>();

        /// <summary>
        /// Called by the DiRayFullCupTwinkle when the heart reaches the max
        /// </summary>
        public GameEvent<float> quickAssignHeartReachedScore = new GameEvent<float>();

        /// <summary>
        /// Called by the CheckoutPoints when the heart reaches the max
        /// </summary>
        public GameEvent tutorialCheckoutHeartPop = new GameEvent();

        /// <summary>
        /// Called by the hint button when is pressed
        /// </summary>
        public GameButtonEvent tutorialHintRequested = new GameButtonEvent();

        /// <summary>
        /// Called to hide the hint balloon
        /// </summary>
        public GameEvent tutorialHintCloseRequest = new GameEvent();
        #endregion

        #region UI
        public FeedbackMessageEvent showFeedbackMessage = new FeedbackMessageEvent();
        public GameEvent ratioChanged = new GameEvent();

        public GameEvent requestOpenLoadingScreen = new GameEvent();
        public GameEvent loadingScreenOpened = new GameEvent();
        public GameEvent requestCloseLoadingScreen = new GameEvent();

        public GameEvent howToPlayPressed = new GameEvent();

        /// <summary>
        /// Invoked by the logo when a user taps on it
        /// </summary>
        public GameEvent moreGamesPressed = new GameEvent();

        public GameEvent shareButtonPressed = new GameEvent();
        #endregion //UI

        #region MiniGamesEvents
        public LevelCompositionEvent levelLoaded = new LevelCompositionEvent();
        public LevelCompositionEvent levelReady = new LevelCompositionEvent();
        public MiniGameEvent aboutToOpenMinigame = new MiniGameEvent();
        /// <summary>
        /// This event is called when a minigame reveals the description and the controls to play it
        /// </summary>
        public MiniGameEvent miniGameStarted = new MiniGameEvent();
        /// <summary>
        /// Use this event to know when the minigame window is going to close. Good to know when the phone or the call is about to unlock
        /// </summary>
        public MiniGameWindowEvent miniGameAboutToClose = new MiniGameWindowEvent();
        /// <summary>
        /// This event is called when the minigame should hide the main view but the results are going to be kept on display for a couple more seconds
        /// </summary>
        public MiniGameEvent miniGameFinished = new MiniGameEvent();
        /// <summary>
        /// miniGameFailed is a MiniGameEvent, while miniGameSuccess carries an int, so success and
        /// failure handlers cannot share one method.
        /// </summary>
        public MiniGameEvent miniGameFailed = new MiniGameEvent();
        /// <summary>
        /// This event is invoked when the minigamne was a sucess and checkouts with more score
        /// </summary>
        public GameEvent<int> miniGameSuccess = new GameEvent<int>();
        public MiniGameEvent miniGameProgress = new MiniGameEvent();
        /// <summary>
        /// miniGameHeartDepleted is a GameEvent&lt;int&gt;, so it groups with the IntEvent fields
        /// in the inspector.
        /// </summary>
        public GameEvent<int> miniGameHeartDepleted = new GameEvent<int>();
        /// <summary>
        /// This shares the Vector3 payload with ConfettiRainParticleSpawn and trashCleanBonus.
        /// </summary>
        public GameEvent<UnityEngine.Vector3> miniGameButtonClick = new GameEvent<UnityEngine.Vector3>();
        public GameEvent phoneMiniGameSuccess = new GameEvent();
        public CustomerEvent customerLuggageWeighted = new CustomerEvent();

        public SimpleGameEvent simpleGameStarted = new SimpleGameEvent();
        public SimpleGameEvent simpleGameFinished = new SimpleGameEvent();

        public GestureEvent onGestureProgress = new GestureEvent();

        /// <summary>
        /// This event is called when a minigame needs to show the hint. this can be called by the Navigation system on every step or whenever some error has passed. Also 
        /// works if the player clicks on the hint button, the game is in pause and show the control sheet
        /// </summary>
        public GameEvent<MinigameHintInfo> requestMinigameHint = new GameEvent<MinigameHintInfo>();

        /// <summary>
        /// This event is called when a game hint should be closed.
        /// </summary>
        public GameEvent closeMinigameHint = new GameEvent();
        #endregion //MiniGameEvents

        #region Cinematics
        /// <summary>
        /// This event is called when a new character is shown in the dialog, to setup the pivot center.
        /// </summary>
        public GameEvent dialogShown = new GameEvent();

        /// <summary>
        /// This event is called when a timeline need to disable some hovered objects and disable raycaster, in timeline where the dialog is off at the end of the timeline
        /// </summary>
        public GameEvent destroyTimelineProps = new GameEvent();

        public GameEvent dialogSkipped = new GameEvent();
        public GameEvent cinematicSkipped = new GameEvent();
        public GameEvent cinematicRequested = new GameEvent();
        public GameEvent inGameCinematicFinished = new GameEvent();
        /// <summary>
        /// introStarted, outroStarted and the overlay, skip and freeze flags below each carry a
        /// bool. Each is its own event, so a handler subscribed to one is not run by the others.
        /// </summary>
        public GameEvent<bool> introStarted = new GameEvent<bool>();
        public GameEvent introFinished = new GameEvent();
        /// <summary>
        /// introFinished has no payload, and introFinishedForBalancing is a separate event carrying
        /// the LevelBalancing. Raising one does not raise the other. The same split holds for
        /// tutorialFinished, outroFinished and their ForBalancing pairs.
        /// </summary>
        public LevelBalancingEvent introFinishedForBalancing = new LevelBalancingEvent();
        public GameEvent timelineMusicPlay = new GameEvent();
        public GameEvent tutorialBalloonOpened = new GameEvent();
        public GameEvent<bool> outroStarted = new GameEvent<bool>(); // Shift is finished (Reach score, Grid is done(?))
        public GameEvent tutorialNotStarted = new GameEvent();
        public GameEvent tutorialStarted = new GameEvent();
        public GameEvent tutorialFinished = new GameEvent();
        public GameEvent tutorialSkipped = new GameEvent();
        public GameEvent tutorialAfterTimelineStarted = new GameEvent();
        public GameEvent tutorialBalloonClosed = new GameEvent();
        public StringEvent tutorialHintBalloonOpened = new StringEvent();
        public LevelBalancingEvent tutorialFinishedForBalancing = new LevelBalancingEvent();
        public GameEvent<TestAnimaticPlayer.AnimaticEventData> animaticFinished = new GameEvent<TestAnimaticPlayer.AnimaticEventData>();
        public GameEvent outroFinished = new GameEvent();
        public LevelBalancingEvent outroFinishedForBalancing = new LevelBalancingEvent();
        public GameEvent tellStoryStarted = new GameEvent();
        public GameEvent startUiFade = new GameEvent();
        public GameEvent tellStoryFinished = new GameEvent();
        public GameEvent<bool> overlayDialog = new GameEvent<bool>();
        public GameEvent<bool> hideSkipDialogPanel = new GameEvent<bool>();
        public GameEvent<bool> timelineSkipDisable = new GameEvent<bool>();
        public GameEvent<bool> freezeSceneOnOverlayDialog = new GameEvent<bool>();
        #endregion

        /// <summary>
        /// This event is called to acivate a location props with specific level balancing
        ///  this is to keep memomry usage lowe by removing unused props from cache
        /// </summary>
        public GameEvent<LevelBalancing> enableSceneObjects = new GameEvent<LevelBalancing>();
        public FindTheMouseGameEvent mouseFound = new FindTheMouseGameEvent();
        public GameEvent<float> mouseUpgrade = new GameEvent<float>();
        public GameEvent tellStoryAsked = new GameEvent();

        public GameEvent stayAlertRunAway = new GameEvent();

        #region Objectives Events

        /// <summary>
        /// objectiveClicked, objectiveEnded, objectiveProgress and hiddenObjectFound all use
        /// ObjectiveEvent, so one handler signature fits any of them.
        /// </summary>
        public ObjectiveEvent objectiveClicked = new ObjectiveEvent();
        public ObjectiveEvent objectiveEnded = new ObjectiveEvent();
        /// <summary>
        /// This event is invoked when an objective that reports progress to the UI has been resolved by the player. This event is sent both to the UI (to sync the animations with the progression) and 
        /// the gameplay layer in case some progress must be counted from this objective. e.g. smcreport for normal checkouts;
        /// </summary>
        public ObjectiveEvent objectiveProgress = new ObjectiveEvent();
        /// <summary>
        /// This event is called when a hidden object is found by the player.
        /// </summary>
        public ObjectiveEvent hiddenObjectFound = new ObjectiveEvent();

        /// <summary>
        /// This event is called when a delivery is cancelled and needs to give feedback back to the player.
        /// </summary>
        public DeliveryEvent deliveryCanceled = new DeliveryEvent();
        /// <summary>
        /// deliverySuccess and deliveryCanceled share DeliveryEvent but keep separate listener
        /// lists.
        /// </summary>
        public DeliveryEvent deliverySuccess = new DeliveryEvent();
        /// <summary>
        /// moleFound passes a Transform, because TransformEvent derives from
        /// GameEvent&lt;UnityEngine.Transform&gt;.
        /// </summary>
        public TransformEvent moleFound = new TransformEvent();
        public GameEvent challengeFinished = new GameEvent();
        #endregion

        /// <summary>
        /// This event is called when the station was asigned to be broken.
        /// </summary>
        public GameEvent stationBreak = new GameEvent();

        /// <summary>
        /// This event is called when the station was broken and got fixed.
        /// </summary>
        public GameEvent stationFixed = new GameEvent();

        /// <summary>
        /// pauseClicked carries no value. A listener that needs a pause flag must use pauseChanged,
        /// whose BoolEvent passes one.
        /// </summary>
        public GameEvent pauseClicked = new GameEvent();
        public BoolEvent pauseChanged = new BoolEvent();
        public FloatEvent pauseMenuChangeSize = new FloatEvent();

        /// <summary>
        /// This event is called on every machine is spun
        /// </summary>
        public VFXEvent vfx = new VFXEvent();

        /// <summary>
        /// This event is called on each service's balloon creation
        /// </summary>
        public GameObjectEvent onServiceBalloonCreated = new GameObjectEvent();


        #region Achievement Book Events

        public StickerGroupEvent stickerGroupButtonPressed = new StickerGroupEvent();
        public StickerDataEvent stickerDataChanged = new StickerDataEvent();
        public StickerDataEvent stickerBought = new StickerDataEvent();
        public ColorEvent bookColorChanged = new ColorEvent();
        public StickerDataEvent stickerWindowEdit = new StickerDataEvent();
        public GameEvent stickerWindowShop = new GameEvent();
        public StickerDataEvent stickerPlaced = new StickerDataEvent();
        public StickerDataEvent stickerRemoved = new StickerDataEvent();
        /// <summary>
        /// diamondsCountChanged passes no count, so listeners must read the value from elsewhere.
        /// </summary>
        public GameEvent diamondsCountChanged = new GameEvent();
        /// <summary>
        /// These three achievement book events carry an int, the same payload type as the profile
        /// events.
        /// </summary>
        public IntEvent achievementBookPageChange = new IntEvent();
        public IntEvent achievementDescriptionOpened = new IntEvent();
        public IntEvent achievementBookButtonPressed = new IntEvent();
        #endregion
        #region ConfigurationEvents

        public GameEvent locationLayoutModified = new GameEvent();
        public GameEvent objectveGaugeClicked = new GameEvent();
        #endregion //ConfigurationEvents

        #region PhoneEvents
        /// <summary>
        /// Request view to open the phone
        /// </summary>
        public GameEvent phoneOpened = new GameEvent();
        /// <summary>
        /// phoneClosed has no payload, like phoneOpened. phoneAppMinigameFinished is separate from
        /// the MiniGame events and also carries nothing.
        /// </summary>
        public GameEvent phoneClosed = new GameEvent();
        public GameEvent phoneAppMinigameFinished = new GameEvent();

        #endregion
        #region Monetization

        /// <summary>
        /// This event is called when an ad has been streamed to the players device.
        /// </summary>
        public LevelBalancingEvent OnAdStarted = new LevelBalancingEvent();

        /// <summary>
        /// This event is called when the game could not get an ad from the SDK, and should give the a default reward fo see ad.
        /// </summary>
        public LevelBalancingEvent OnAdUnavailable = new LevelBalancingEvent();
        /// <summary>
        /// This event is called when the player could see the ad completely
        /// </summary>
        public GameEvent OnAdWatched = new GameEvent();
        /// <summary>
        /// OnAdWatched and OnAdSkipped carry no payload, unlike OnAdStarted and OnAdUnavailable,
        /// which carry a LevelBalancing. A handler that needs the level must listen to the latter
        /// two.
        /// </summary>
        public GameEvent OnAdSkipped = new GameEvent();
        public InAppEvent OnInAppPurchaseValidated = new InAppEvent();

        #endregion

        #region Events for achievements

        /// <summary>
        /// onAchievement and achievementPageUnlocked share AchievementEvent but are separate
        /// events.
        /// </summary>
        public AchievementEvent onAchievement = new AchievementEvent();

        /// <summary>
        /// Called when an item is bough in the shop. Mainly used to check achievements
        /// </summary>
        public StringEvent upgradeBought = new StringEvent();

        /// <summary>
        /// This event is called when a mouse in found on a specific location
        /// </summary>
        public LevelBalancingEvent mouseFoundOnLevel = new LevelBalancingEvent();

        /// <summary>
        /// This event is called when a player serves a golden customer for the first time
        /// </summary>
        public GameEvent checkedOutGoldenMood = new GameEvent();
        /// <summary>
        /// called when a Golden cutomer gets checkedout
        /// </summary>
        public GameEvent checkedOutGoldenMoodCustomer = new GameEvent();

        /// <summary>
        /// Called when a diary part is bough in the shop. Mainly used to check achievements
        /// </summary>
        public StringEvent diaryPartBought = new StringEvent();

        /// <summary>
        /// Called when a auto-ad timer achievement page is unlocked
        /// </summary>
        public AchievementEvent achievementPageUnlocked = new AchievementEvent();
        /// <summary>
        /// This event is called when new customer works its sits on a geekbar table and get its order to prepare
        /// </summary>
        public GameEvent customerCheckedIn = new GameEvent();
        /// <summary>
        /// mouseFoundAchievement carries nothing. mouseFound and mouseFoundOnLevel are separate
        /// events with their own payload types.
        /// </summary>
        public GameEvent mouseFoundAchievement = new GameEvent();
        /// <summary>
        /// This event is called when the cocktail is created.
        /// </summary>
        public GameEvent cocktailCreatedAchievement = new GameEvent();

        public GameEvent roomCleanedAchievement = new GameEvent();
        public GameEvent officePhoneAchievement = new GameEvent();
        public GameEvent objectiveSucceededForFirstTime = new GameEvent();

        /// <summary>
        /// This event is invoked when the any location has opened for the first time. In episodic, this event is called also if the location is already open, this is to help playtest and prevent The downvotes this change has.
        /// </summary>
        public GameEvent locationUnlocked = new GameEvent();
        public GameEvent frogPlumbingPlayed = new GameEvent();
        public GameEvent glassSlipperAchievement = new GameEvent();
        public GameEvent cocktailTypeCreatedForFirstTime = new GameEvent();
        public GameEvent snapgramEditedAchievement = new GameEvent();

        /// <summary>
        /// Called when an item is bough in the shop for a location. Mainly used to check achievements
        /// </summary>
        public StringEvent upgradePurchasedForLocation = new StringEvent();

        public QualityEvent OnQualitySet = new QualityEvent();
        #endregion
    }

}
