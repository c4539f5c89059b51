/*
 * Drives one customer character through a visit. SetParameters supplies the order list, mood
 * hearts, constraints and optional companion dummies, and then OnSpawn sends the customer to a
 * queue, a luggage drop, a free station, the waiting room or an off-screen wait. Movement is
 * chained through the state machine built in OnEnable: each routing method clears and refills
 * _stateQueue with the param to run after the walk, then switches to a move. OnActionFinished
 * dequeues that param, or falls back to ExitState. ValidateCurrentOrder steps through the orders
 * and ends at checkout or in an angry exit. Luggage, balloons, highlights and animator flags all
 * work through the shared Character, and a static registry of enabled customers serves the cheat
 * routine.
 */
using System;
using UnityEngine;
using ELRENOR;
using ELRENOR.Core;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Prime31.StateKit;

[CharacterWizard("", "Customer")]
public class Customer : CharacterBehaviour
{
    #pragma warning disable 108, 114

    /// <summary>
    /// When set, RequiresHero reports true whatever the current state is.
    /// </summary>
    public bool TestRequireHeroFlag;
    [HideInInspector]
    public bool ForceSeated;


    [HideInInspector]
    public List<Product> CurrentAskingProducts = new List<Product>();
    [HideInInspector]
    public StationBalloon        CurrentStationBalloon;
    [HideInInspector]
    public WaitingQueue          Queue;
    [HideInInspector]
    public bool                  IsRageQuitNow;
    [HideInInspector]
    public bool                  IsDummy;
    [HideInInspector]
    public bool                  WithoutSMCPoints;

    [Header("Customer")]
    public CustomerMood mood;
    public CustomerMoodUI moodUI;
   
    [HideInInspector]
    public bool IsMoneyDeliveryGuy;
    
    public bool handUp;
    
    /// <summary>
    /// Name of the animator bool last raised by SetCurrentWaitingAnimation, kept so it can be
    /// lowered when the animation is cleared; null when none is active.
    /// </summary>
    protected string currentWaitingAnimation;

    /// <summary>
    /// Null until SetParameters runs, so SetParameters must come before OnSpawn and before the
    /// order methods that read it directly.
    /// </summary>
    protected CustomerParameters parameters;

    /// <summary>
    /// Index into parameters.orderList; reset to 0 in OnEnable and advanced only by GetNextOrder.
    /// </summary>
    protected int currentOrderIndex;

    /// <summary>
    /// When set to false through SetUpdatable, Tick skips both the state machine and the mood
    /// update.
    /// </summary>
    private bool notInSimpleGame = true;
    
    /// <summary>
    /// Filled by LinkParameters; every highlight method walks it from last to first.
    /// </summary>
    public SimpleInstancedMaterialControl[] materialControlers;  
    [Space(6)]
    [SerializeField]
    protected Renderer headRenderer;
    [SerializeField]
    protected Renderer bodyRenderer;

	/// <summary>
	/// Set to true by MoveToWorkStation and to false by MoveToWaitingStation.
	/// </summary>
	public bool Clickable;

    [HideInInspector]
    public Character Char;

    /// <summary>
    /// True while the customer idles off-screen because no station or waiting-room seat was free.
    /// RespawnCustomer clears it, and at end of shift CheckOutdoorStation despawns such a customer.
    /// </summary>
    public bool InWaitingBehindSceneState;

    public CustomerParameters Parameters { get { return parameters; } }

    /// <summary>
    /// Null before SetParameters. After that it indexes orderList directly, so an empty order list
    /// throws.
    /// </summary>
    public CustomerParameters.Order currentOrder { get { return parameters == null ? null : parameters.orderList[currentOrderIndex]; } }

    /// <summary>
    /// Scales the base speed by the static speedBonus shared by all customers; for example, a base
    /// speed of 2 with a bonus of 1.5 gives 3.
    /// </summary>
    public override float Speed { get { return base.Speed * speedBonus;} }
    /// <summary>
    /// Product of the station and service multipliers, for example 1.5 × 2 = 3; it needs both
    /// currentStation and currentOrder to be set.
    /// </summary>
    public float HeartPointMultiplier { get { return currentStation.heartPointMultiplier * currentOrder.service.heartPointMultiplier; } }

    public void CheckServiceMood()
    {
        // The cast yields null in any state other than AskForServiceState, so the call is skipped
        // there.
        var mood = _machine.currentState as AskForServiceState;
        mood?.CheckMoodIncrease();
    }

    private Luggage _luggage;

    /// <summary>
    /// Tracks assignment separately from _luggage so that assigning null still counts and blocks
    /// any later assignment.
    /// </summary>
    private bool _luggageSet;

    private Transform luggageTransform;

    /// <summary>
    /// Set once the customer has been sent to the luggage drop, so a later OnSpawn routes it to its
    /// queue or station instead.
    /// </summary>
    private bool luggageLeft;

    public bool LuggageHasBeenSet { get { return _luggageSet; } }

    /// <summary>
    /// Can be assigned only once; a second assignment throws, even if the first value was null. A
    /// non-null value is instantiated in the character's right hand, and its transform becomes the
    /// carried luggage that the animator and the deposit methods use.
    /// </summary>
    public Luggage Luggage
    {
        get { return _luggage; }   
        set
        {
            if (_luggageSet)
            {
                throw new Exception(name+" has already been given a luggage");
            }
            _luggageSet  = true;
            _luggage = value;
            if (!value)
                return;
            luggageTransform = value.InstantiateForGameIn3D(Character.rightHand).transform;
        }
    }

    /// <summary>
    /// Spawns parameters.MCount companion copies from the character's fake-customer prefabs, placed
    /// idle at this customer's position. They are recorded in Character.fakeCustomersList, which
    /// the move, animation and exit companion methods walk.
    /// </summary>
    private void SetDummies()
    {

        List<Customer> dummieList = Character.fakeCustomerPrefab;
        // prevDumm starts as this instance rather than a prefab; after the first pick, two
        // consecutive companions never share a prefab.
        Customer prevDumm = this;
        for (int i = 0; i < parameters.MCount; i++)
        {
            Customer dummy = dummieList[UnityEngine.Random.Range(0, dummieList.Count)];
            // Redraws while the pick equals prevDumm, the previous companion's prefab.
            if (dummy == prevDumm)
            {
                while (dummy == prevDumm)
                    dummy = dummieList[UnityEngine.Random.Range(0, dummieList.Count)];
            }
            Customer _dummie = Instantiate(dummy);
            _dummie.IsDummy = true;
            prevDumm = dummy;
            _dummie.transform.position = transform.position;
            _dummie.ToIdle();
            Character.fakeCustomersList.Add(_dummie);


        }

    }
    /// <summary>
    /// Companion i goes to station.customerPoints[i + 1], so the station needs at least one more
    /// point than there are companions. Each move starts after a random 150 to 450 delay passed to
    /// CustomInvoke, so the companions do not move in step.
    /// </summary>
    public void MoveDummies(Station station)
    {
        for (int i=0; i < Character.fakeCustomersList.Count;i++)
        {
            Customer _dummie = Character.fakeCustomersList[i];
            AnchorPoint point = station.customerPoints[i+1];

            // The lambda captures _dummie and point, which are declared inside the loop, so each
            // delayed call acts on its own companion and point.
            CustomInvoke.Invoke(this, () =>
            {
                _dummie.MoveTo(new MoveToParam(point));
                _dummie.EnqueueStateParam(new ParamForState<IdleState>());
             }, UnityEngine.Random.Range(150,450));
            
        }
    }  
    /// <summary>
    /// Coroutine that staggers companions by 0.1 to 0.5 seconds each. It plays
    /// secondCharacterAnimation when that has a clip and ta otherwise, and starts each one as its
    /// own coroutine, so the loop does not wait for an animation to finish.
    /// </summary>
    public IEnumerator PlayDummiesAnim(TimedAnimation ta, TimedAnimation secondCharacterAnimation)
    {
        for (int i = 0; i < Character.fakeCustomersList.Count; i++)
        {
            Customer _customer = Character.fakeCustomersList[i];
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
            if(secondCharacterAnimation.HasClip())
            StartCoroutine(secondCharacterAnimation.PlayOn(_customer.Character));
            else StartCoroutine(ta.PlayOn(_customer.Character));
        }
        yield return null;
    }
    /// <summary>
    /// Sends every companion to the same exit target after a random 150 to 400 delay, replacing
    /// whatever they had queued and queueing ExitState for after the walk.
    /// </summary>
    public void DummisExit(MoveToParam moveTo)
    {
        foreach (var _customer in Character.fakeCustomersList)
        {
            CustomInvoke.Invoke(this, () => {
                _customer.ClearStateQueue();
                _customer.MoveTo(moveTo);
                ParamForState<ExitState> exitParam = new ParamForState<ExitState>();
                _customer.EnqueueStateParam(exitParam);
            }, UnityEngine.Random.Range(150, 400));
        }
    }
    /// <summary>
    /// The order of steps matters: the renderer reference comes from the first child of
    /// characterTransform, the mood is initialized with this customer, the constraints then act on
    /// the customer, and companions are spawned last, only when MC is set.
    /// </summary>
    public void SetParameters(CustomerParameters param)
    {
        parameters = param;
        Character.characterRenderer = Character.characterTransform.GetChild(0).gameObject;
        mood.InitWithHeartsAndCustomer(parameters.initialMood, parameters.maxMood, this);
        FulfillRequirement();

        if (param.MC)
            SetDummies();

    }
    /// <summary>
    /// Gathers constraints from the level location, the level balancing and each order's service,
    /// and applies only those that share the highest priority. Example: priorities 3, 5, 5 sort to
    /// 5, 5, 3, so both 5s are fulfilled and the 3 is skipped. With no constraints, nothing
    /// happens.
    /// </summary>
    protected virtual void FulfillRequirement()
    {
        LevelBalancing level = LevelScheduler.Instance.CurrentLevel;
        List<CustomerConstraint> cts = new List<CustomerConstraint>();

        if (level.location.locationConstraint)
            cts.Add(level.location.locationConstraint);
        if (level.balancingConstraint)
            cts.Add(level.balancingConstraint);

        foreach (CustomerParameters.Order o in parameters.orderList)
        {
            if (o.service.requiredConstraint)
                cts.Add(o.service.requiredConstraint);
        }

        if (cts.Count <= 0)
            return;
        if (cts.Count > 1)
        {
            // The comparator returns r2 - r1, which gives descending order. List.Sort is not
            // stable, so constraints with equal priority may run in any order relative to how they
            // were added.
            cts.Sort((r1, r2) => r2.priority - r1.priority);
        }
        int priority = cts[0].priority;
        cts[0].FulFill(this);

        for (int i = 1; i < cts.Count; i++)
        {
            if (cts[i].priority != priority)
                break;
            cts[i].FulFill(this);
        }
    }


    /// <summary>
    /// Assigns sharedMaterial, which swaps the material reference on the renderer without creating
    /// a per-instance copy; a missing renderer is skipped.
    /// </summary>
    public void ChangeOutfit(CustomerOutfit outfit)
    {
        if(headRenderer)
            headRenderer.sharedMaterial = outfit.headMaterial;
        if(bodyRenderer)
            bodyRenderer.sharedMaterial = outfit.bodyMaterial;
    }

    /// <summary>
    /// Advances currentOrderIndex and returns the new order, or returns null without advancing when
    /// already on the last order. With three orders it returns index 1, then 2, then null.
    /// </summary>
    public CustomerParameters.Order GetNextOrder()
    {
        if (currentOrderIndex + 1 < parameters.orderList.Count)
            return parameters.orderList[++currentOrderIndex];
        return null;
    }

    /// <summary>
    /// Unlike the station routing methods, this keeps any params already queued and appends the
    /// move behind them, while also switching to the move right away.
    /// </summary>
    public void MoveTo(MoveToParam param)
    {
        EnqueueStateParam(param);
        _machine.changeState(param);
    }

    /// <summary>
    /// Acts only for customers whose parameters request luggage. The luggage station creates the
    /// prop under a name made unique by appending the current time; when no luggage station exists,
    /// an error is logged instead.
    /// </summary>
    public void CheckLuggage()
    {
        if (parameters.Luggage)
        {
            if (LuggageStation.Instance == null)
            {
                Debug.LogErrorFormat("You trying to spawn customer with luggage and haveno LuggageStation. {0}", name);
                return;
            }
            var luggageName = name + Time.time;

            AnimationPropsSettings luggage = LuggageStation.Instance.CreateLuggage(luggageName);

            Character.AddProp(luggage);
        }     
            
    }

    /// <summary>
    /// Coroutine that waits one second and then, only for the default SmcType, attaches the phone
    /// prop and raises angryTweet. RemovePhoneProp undoes both for the same type.
    /// </summary>
    public IEnumerator AddPhoneProp()
    {
        yield return new WaitForSeconds(1);
        if (Parameters.SmcType == default(CustomerParameters.CharacterSmcType))
        {
            if (GameParameters.Instance.PhoneProp.propPrefab == null)
            {
                Debug.LogErrorFormat("Assign phone prop at GameParameters {0}", name);
                yield break;
            }
            Character.AddPropInternal(GameParameters.Instance.PhoneProp);
            Character.AnimatorSetBool("angryTweet", true);
        }
        yield break;
    }

    public void RemovePhoneProp()
    {
        if (Parameters.SmcType == default(CustomerParameters.CharacterSmcType))
        { 
        Character.AnimatorSetBool("angryTweet", false);
        Character.ReleaseProp(GameParameters.Instance.PhoneProp, Vector3.zero);
        }
    }

    /// <summary>
    /// Subscribes to end of shift inside this customer's event context, the same owner that
    /// OnDisable passes to UnregisterFromAllEvents.
    /// </summary>
    void Start()
    {
        using (GameEventSystem.Context(this))
        {
            EventHolder ev = GameEventSystem.Events;
            ev.endOfShift.AddListener(EndOfService);
        }
    }

    /// <summary>
    /// Routing coroutine, rerun on respawn and for orders whose station wants an immediate walk.
    /// After one frame it frees any held station and drops queued params. It then tries, in this
    /// order: the order's waiting queue (with a luggage drop first if one is due), a luggage drop,
    /// the best free station, the waiting room, and finally an off-screen idle that waits for a
    /// CustomerLeaveWaitingStaion event.
    /// </summary>
    public IEnumerator OnSpawn()
    {
        yield return new WaitForEndOfFrame();
        if (currentStation)
            currentStation.FreeStation();

        ClearStateQueue();
        WaitingQueue queue = WaitingQueue.GetWaitingQueueByParams(currentOrder.station);
        WaitingRoom waitingRoom = WaitingRoom.Instance;

        if (queue != null)
        {
            if (parameters.Luggage && !luggageLeft && LuggageStation.Instance)
            {
                luggageLeft = true;
                LuggageStation.Instance.SendCustomerToLuggageDrop(this);
            }
            else
            {
                Queue = queue;
                ToIdle();
                // Handing the customer to the queue is deferred while the queue is shifting,
                // checked once per frame.
                while (queue.QueueMoving)
                    yield return new WaitForEndOfFrame();
                queue.ProcessCustomerOnQueue(this);
            }
        }
        else if (parameters.Luggage && !luggageLeft && LuggageStation.Instance)
        {
            luggageLeft = true;
            LuggageStation.Instance.SendCustomerToLuggageDrop(this);
        }
        else
        {
            // The best station may still be occupied, so IsFree decides between walking there and
            // falling back to waiting.
            Station freeStation = Station.GetBestAvailableStationWithParameters(currentOrder.station);

            if (freeStation.IsFree())
            {
                MoveToWorkStation(freeStation);

                if(Character.fakeCustomersList.Count > 0)
                    MoveDummies(currentStation);

            }
            else if (!waitingRoom.IsWaitingFull)
                waitingRoom.SendCustomerToWaitingRoom(this);
            else
            {
                ClearStateQueue();
                ToIdle();
                // Off-screen wait: the customer idles until a waiting-station seat frees up, and
                // then RespawnCustomer reruns OnSpawn.
                InWaitingBehindSceneState = true;
                using (GameEventSystem.Context(this))
                {
                    EventHolder ev = GameEventSystem.Events;
                    ev.CustomerLeaveWaitingStaion.AddListener(RespawnCustomer);
                    ev.endOfShift.AddListener(EndOfService);
                }
            }
        }
    }

    /// <summary>
    /// Set by the end-of-shift listeners registered in Start and during the off-screen wait.
    /// </summary>
    internal bool endOfService;
    private void EndOfService()
    {
        endOfService = true;
    }
   
    /// <summary>
    /// End-of-shift handler: customers waiting off-screen are despawned. In bar or office levels,
    /// so are customers on waiting or queue stations marked DeleteCharacterOnEndOfService.
    /// </summary>
    private void CheckOutdoorStation()
    { 
        if (InWaitingBehindSceneState)
        {
            Despawn();
        }
        if (LevelScheduler.Instance.IsBar || LevelScheduler.Instance.IsOffice)
        {
            WaitingStation station = currentStation as WaitingStation;
            if (station != null && station.DeleteCharacterOnEndOfService)
            {
                Despawn();
                return;
            }

            QueueStation queueStation = currentStation as QueueStation;
            if (queueStation != null && queueStation.DeleteCharacterOnEndOfService)
            {
                Despawn();
            }
        }
        
    }

    /// <summary>
    /// Clears the off-screen flag and reruns OnSpawn, which chooses a destination again; the
    /// station argument is not used. It then unsubscribes, so one event triggers only one respawn.
    /// </summary>
    void RespawnCustomer(Station station)
    {
        InWaitingBehindSceneState = false;
        StartCoroutine(OnSpawn());
        using (GameEventSystem.Context(this))
        {
            EventHolder ev = GameEventSystem.Events;
            ev.CustomerLeaveWaitingStaion.RemoveListener(RespawnCustomer);
        }
    }

    /// <summary>
    /// Reserves the station before the walk so no one else takes it, and optionally reports the
    /// arrival up front. The order param is computed before currentStation changes, so it is
    /// evaluated against the station being left. The param is then queued for OnActionFinished to
    /// pick up, and the walk starts.
    /// </summary>
    public void MoveToWorkStation(Station freeStation, bool shouldCallArrive = true)
    {
        ClearStateQueue();
		Clickable = true;
	    freeStation.ReserveStation(this);
        if (shouldCallArrive)
	        freeStation.CustomerHasArrived(this);
	    BaseParam param = GetCurrentOrderParam();

        EnqueueStateParam(param);
        currentStation = freeStation;
        MoveToParam moveToParam = new MoveToParam(freeStation);
        _machine.changeState(moveToParam);
    }

    /// <summary>
    /// Like MoveToWorkStation, but the customer only idles on arrival and Clickable is left
    /// unchanged.
    /// </summary>
    public void MoveToQueueStation(Station station)
    {
        ClearStateQueue();
        station.ReserveStation(this);
        ParamForState<IdleState> param = new ParamForState<IdleState>();
        EnqueueStateParam(param);
        currentStation = station;
        MoveToParam moveToParam = new MoveToParam(station);
        _machine.changeState(moveToParam);
    }

    /// <summary>
    /// Also leaves an Idle param in _stateQueue, behind any entries already there.
    /// </summary>
    public void ToIdle()
    {
        ParamForState<IdleState> param = new ParamForState<IdleState>();
        EnqueueStateParam(param);
        _machine.changeState(param);
    }

    /// <summary>
    /// Not clickable while seated here; the queued param is the current order's param, evaluated
    /// against the previous station.
    /// </summary>
    public void MoveToWaitingStation(Station station)
    {
        ClearStateQueue();
        Clickable = false;
        station.ReserveStation(this);
        EnqueueStateParam(GetCurrentOrderParam());
        currentStation = station;
        MoveToParam moveToParam = new MoveToParam(station);
        _machine.changeState(moveToParam);
    }


    /// <summary>
    /// Falls back to the CustomerMoodUI component when none was assigned in the inspector.
    /// </summary>
    public override IEnumerator Init() 
    {
        if(!moodUI)
        {
            moodUI = GetComponent<CustomerMoodUI>();
        }
        yield return null;
    }

    /// <summary>
    /// Rebuilds the state machine and an empty state queue on every enable, and resets the order
    /// index, the station and the raised hand, so a re-enabled customer starts its orders over. It
    /// also subscribes to the mood, golden and luggage events, which the handlers filter per
    /// customer, and joins the static registry.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        Character.onUpdateAnimationParameters += UpdateAnimatorParameters;
        Character.audioMixerGroup = GameParameters.Instance.customerAMG;

        _machine = new SKStateMachine<CharacterBehaviour>(this);
        _machine.addState(new CustomerMoveToState());
        _machine.addState(new IdleState());
        _machine.addState(new AskForStationState());
        _machine.addState(new AskForServiceState());
        _machine.addState(new AskForCheckoutState());
        _machine.addState(new SelfTreatmentState());
        _machine.addState(new LiftTreatmentState());
        _machine.addState(new CustomerCheckoutState());
        _machine.addState(new BarCustomCheckoutState());
        _machine.addState(new ExitState());
        _machine.addState(new AutomaticAssignStationState());

        _stateQueue = new Queue<BaseParam>();

        currentOrderIndex = 0;
        currentStation = null;
        handUp = false;

        GameEventSystem.Events.customerBecomesGolden.AddListener(OnBecomesGolden, this);
        GameEventSystem.Events.moodIncreased.AddListener(OnMoodIncreased, this);
        GameEventSystem.Events.moodDecreased.AddListener(OnMoodDecreased, this);
        GameEventSystem.Events.customerLuggageWeighted.AddListener(OnCustomerLuggageWeighted, this);

        customers.Add(this);

        using (GameEventSystem.Context(this))
        {
            EventHolder ev = GameEventSystem.Events;
            ev.endOfShift.AddListener(CheckOutdoorStation);
        }
    }

    /// <summary>
    /// Returns early while the in-game cinematic is paused, so subscriptions and registry
    /// membership survive that pause.
    /// </summary>
    protected override void OnDisable()
    {
        if (InGameCinematicSceneLoader.Instance != null && InGameCinematicSceneLoader.Instance.Pause)
        {
            return;
        }
        base.OnDisable();
        Character.onUpdateAnimationParameters -= UpdateAnimatorParameters;
        customers.Remove(this);
        GameEventSystem.UnregisterFromAllEvents(this); 
    }

    /// <summary>
    /// Static, so one value scales the Speed of every customer.
    /// </summary>
    public static float speedBonus = 1;

    /// <summary>
    /// Kept up to date by OnEnable and OnDisable; read by ServeEveryone.
    /// </summary>
    static List<Customer> customers = new List<Customer>();

    /// <summary>
    /// Fills the serialized references from the hierarchy: skinned renderers named exactly Head or
    /// Body (inactive ones included), every material controller, and the mood components. If
    /// several renderers share a name, the last one found wins.
    /// </summary>
    public void LinkParameters()
    {        
        SkinnedMeshRenderer[] renderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);

        foreach (SkinnedMeshRenderer renderer in renderers)
        {
            if (renderer.name == "Head")
            {
                headRenderer = renderer;
            } else if (renderer.name == "Body")
            {
                bodyRenderer = renderer;
            }
        }       

        materialControlers = gameObject.GetComponentsInChildren<SimpleInstancedMaterialControl>();
        mood = GetComponent<CustomerMood>();

        moodUI = GetComponent<CustomerMoodUI>();
    }

    /// <summary>
    /// The state machine advances with the level's delta time, while the mood changes with
    /// Time.deltaTime and only outside cinematics. A missing mood stops only the mood step.
    /// </summary>
    protected override void Tick()
    {
        if (InGameCinematicSceneLoader.Instance.Pause)
        {
            return;
        }
        if (notInSimpleGame)
        {

            float deltatime = Time.deltaTime;
            bool cs = LevelScheduler.Instance.IsPlayingCinematic();
            if (!InGameCinematicSceneLoader.Instance.Pause)
            {
                _machine.update(LevelScheduler.floatLevelDeltaTime);
            }
            if (!cs)
            {
                if (mood == null)
                    return;
                mood.UpdateMood(deltatime);
            } 

        } 
    }


    [CheatFunction(CheatCategory.InGame, false)]
    static void ServeEveryone()
    {
        Debug.Log("[Cheat] Serve Everyone".InColor(Color.red));
        foreach (Customer c in customers)
        {
            if (c._machine.currentState is AskForServiceState)
            {
                c.mood.IncreaseMood(CustomerMood.MoodSource.Cheat, c.currentOrder.service.GetMaxMoodGain());
                GameEventSystem.Events.customerFinishedWork.Invoke(c);
                c.ValidateCurrentOrder(0);
            }
            else if (c._machine.currentState is AskForStationState)
            {
                Station[] sList = FindObjectsOfType<Station>();
                foreach (Station s in sList)
                {
                    if (s.parameters == c.IsAskingForWhichStation() && s.IsFree())
                    {
                        (c._machine.currentState as AskForStationState).GoToStation(s);
                        break;
                    }
                }
            }
            else if (c._machine.currentState is SelfTreatmentState)
            {
                GameEventSystem.Events.customerFinishedWork.Invoke(c);
                c.mood.IncreaseMood(CustomerMood.MoodSource.Cheat, 1);
                c.ValidateCurrentOrder(0);
            }
            else if (c._machine.currentState is LiftTreatmentState)
            {
                GameEventSystem.Events.customerFinishedWork.Invoke(c);
                c.mood.IncreaseMood(CustomerMood.MoodSource.Cheat, 1);
                c.ValidateCurrentOrder(0);
            }
        }
    }

    /// <summary>
    /// Runs through Character.onUpdateAnimationParameters; luggage is 1 while a luggage transform
    /// is carried and 0 otherwise.
    /// </summary>
    protected void UpdateAnimatorParameters()
    {
        Character.characterAnimator.SetBool("handUp", handUp);
        Character.characterAnimator.SetFloat("luggage", luggageTransform ? 1 : 0);
    }

    /// <summary>
    /// A null or empty name lowers the flag raised before it. ForceSeated overrides every request,
    /// a clear included.
    /// </summary>
    public void SetCurrentWaitingAnimation(string waitingAnimation, bool value = true)
    {
        if (ForceSeated)
        {
            waitingAnimation = "seated";
            Character.AnimatorSetBool(waitingAnimation, true);
            currentWaitingAnimation = waitingAnimation;
        }
        else if (string.IsNullOrEmpty(waitingAnimation))
        {
            if (!string.IsNullOrEmpty(currentWaitingAnimation))
                Character.AnimatorSetBool(currentWaitingAnimation, false);
            currentWaitingAnimation = null;
        }
        else
        {
            Character.AnimatorSetBool(waitingAnimation, value);
            currentWaitingAnimation = waitingAnimation;
        }
    }

    /// <summary>
    /// Does nothing without a target or carried luggage. A frameDelay of 0 reparents right away and
    /// keeps the local pose; a frameDelay of 2 waits two end-of-frame yields first.
    /// </summary>
    public void ChangeLuggageParent(Transform luggageParent, int frameDelay = 0)
    {
        if (!luggageParent || !luggageTransform)
            return;

        if (frameDelay < 1)
            luggageTransform.SetParent(luggageParent, false);
        else StartCoroutine(CoroutineSetLuggageParentDelay(luggageParent, frameDelay));
    }

    private IEnumerator CoroutineSetLuggageParentDelay(Transform luggageParent, int frameDelay = 1)
    {
        WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
        // With the post-decrement, a frameDelay of 2 yields twice. The luggage is checked again
        // afterwards because it may have been deposited or destroyed in the meantime.
        while (frameDelay-- > 0)
        {
            yield return waitForEndOfFrame;
        }
        if (luggageTransform)
            luggageTransform.SetParent(luggageParent, false);
    }

    /// <summary>
    /// Hover highlight only while the customer asks for a station, using the glow settings from
    /// GameParameters; OnPointerExit fades it out under the same condition.
    /// </summary>
    public void OnPointerEnter()
    {
        GameParameters modifier = GameParameters.Instance;

        if (_machine.currentState as AskForStationState != null)
        {
            for (int i = materialControlers.Length; --i >= 0;)
            {
                materialControlers[i].FadeInEmission(modifier.materialHighlightEmission, modifier.materialHighlightFadeSpeed);
            }
        }
    }

    public void OnPointerExit()
    {
        GameParameters modifier = GameParameters.Instance;

        if (_machine.currentState as AskForStationState != null)
        {
            for (int i = materialControlers.Length; --i >= 0;)
            {
                materialControlers[i].FadeOutEmission(modifier.materialHighlightEmission, modifier.materialHighlightFadeSpeed);
            }
        }
    }

    /// <summary>
    /// Blinking marks selection (OnSelected and OnDeselected), while the fade methods below use the
    /// controllers' default settings.
    /// </summary>
    public void HighlightBlink()
    {
        for (int i = materialControlers.Length; --i >= 0;)
        {
            materialControlers[i].HighlightBlink();
        }
    }

    public virtual void StopHighlightBlink()
    {
        for (int i = materialControlers.Length; --i >= 0;)
        {
            materialControlers[i].StopHighlightBlink();
        }
    }

    public void HighlightFade()
    {
        for (int i = materialControlers.Length; --i >= 0;)
        {
            materialControlers[i].FadeInEmission();
        }
    }

    public void StopHighlightFade()
    {
        for (int i = materialControlers.Length; --i >= 0;)
        {
            materialControlers[i].FadeOutEmission();
        }
    }

    public void StopAllHighlights()
    {
        for (int i = materialControlers.Length; --i >= 0;)
            materialControlers[i].StopHighlight();
    }

    /// <summary>
    /// Automatic services get a station assigned for them; the others ask the player to pick one.
    /// </summary>
    private BaseParam GetStationParam(CustomerParameters.Order order)
    {
        if (order.service.IsAutomatic)
            return new AutomaticAssignStationParam(order);
        return new AskForStationParam(order);
    }

    /// <summary>
    /// Until the customer stands at the order's station kind, it asks for a station or has one
    /// assigned automatically. At the right station it chooses by service type, checked in order:
    /// SelfTreatment, LiftTreatment, BarCustomCheckout, otherwise AskForService.
    /// </summary>
    public BaseParam GetCurrentOrderParam()
    {
        if (!currentStation)
            return GetStationParam(currentOrder);
        if (currentOrder.station != currentStation.parameters){
            return GetStationParam(currentOrder);
        }
        if (currentOrder.service is SelfTreatment)
            return new SelfTreatmentParam(currentOrder);
        if (currentOrder.service is LiftTreatment)
            return new LiftTreatmentParams(currentOrder);
        if (currentOrder.service is BarCustomCheckout)
            return new BarCustomCheckoutParams(currentOrder);
        return new AskForServiceParam(currentOrder);
    }

    /// <summary>
    /// Core of the chaining: the routing methods leave the follow-up param in _stateQueue, and this
    /// switches to it when the current action ends. With nothing queued, the customer leaves.
    /// </summary>
    public override void OnActionFinished()
    {
        if (_stateQueue.Count > 0)
        {
            BaseParam param = _stateQueue.Dequeue();
            _machine.changeState(param);
        }
        else OnEmptyQueueAfterActionFinished();
    }

    protected virtual void OnEmptyQueueAfterActionFinished()
    {
        _machine.changeState<ExitState>();
    }

    /// <summary>
    /// When the mood runs out, customers on a LuggageTreatment are sent back through the luggage
    /// station, unless ignoreLanguage is set; all others walk out angry.
    /// </summary>
    public virtual void OnMoodDeadWhileAsking(bool nearestExitPoint = false, bool ignoreLanguage = false)
    {
        if(!ignoreLanguage && currentOrder.service is LuggageTreatment)
            LuggageStation.Instance.TakeBackLuggage(this);
        else MoveToExit(nearestExitPoint);
    }
    
    /// <summary>
    /// Fades the mood hearts out; skipped when there is no mood UI.
    /// </summary>
    void HideMoodHearts()
    {
        if (moodUI)
            StartCoroutine(moodUI.SetAlpha(1, 0, 1, 0.5f));
    }

    /// <summary>
    /// Angry exit: releases any station reservation and occupancy, lowers a raised hand, announces
    /// the rage quit and plays the angry voice. The customer then walks to the farthest exit point,
    /// or to the first one when nearestExitPoint is set, and companions head for the same point.
    /// </summary>
    public void MoveToExit(bool nearestExitPoint = false)
    {
        HideMoodHearts();

        if (currentStation != null)
        {
            currentStation.customerReservation = null;
            currentStation.occupant = null;
        }

        if (handUp)
            OnDeselected();

        GameEventSystem.Events.OnCustomerRageQuit.Invoke(this);

       
        SFXSingletonPlayer.StaticPlay(Character.voicePack.angryExit, GameParameters.Instance.customerAMG);

        IsRageQuitNow = true;

        ClearStateQueue();

        currentStation = null;
        MoveToParam moveTo = new MoveToParam(new NavmeshPoint(CustomerSpawner.GetFarthestExitPoint(this, true), NavmeshPoint.SpaceParam.WorldSpace));
        if (nearestExitPoint)
            moveTo = new MoveToParam(new NavmeshPoint(CustomerSpawner.Instance.GetFirstExitPoint(this), NavmeshPoint.SpaceParam.WorldSpace));
        if (this.Parameters.MC)
            DummisExit(moveTo);

        EnqueueStateParam(moveTo);
        _machine.changeState(moveTo);

    }

    protected void OnMoodIncreased(Customer customer)
    {
        if (customer != this)
            return;
    }

    /// <summary>
    /// Every customer receives every mood event, so the handlers ignore events about other
    /// customers.
    /// </summary>
    protected void OnMoodDecreased(Customer customer)
    {
        if (customer != this)
            return;
        Character.PlaySFX(GameParameters.Instance.customerMoodDecreasedSFX);
    }

    protected void OnBecomesGolden(Customer customer)
    {
        if (customer != this)
            return;
        Character.PlaySFX(GameParameters.Instance.customerBecomesGoldenSFX);
    }

    /// <summary>
    /// Hands the carried luggage to newParent, retracts its handle and returns it. Afterwards the
    /// customer carries nothing, so the animator luggage value becomes 0. Returns null when nothing
    /// was carried.
    /// </summary>
    public Transform DepositLuggage(Transform newParent)
    {
        Transform parent = luggageTransform;
        luggageTransform = null;

        if (parent != null)
        {
            parent.SetParent(newParent, false);
            RetractableHandle handle = parent.GetComponent<RetractableHandle>();
            if (handle)
                handle.Retracted = true;
        }

        return parent;
    }

    /// <summary>
    /// Inverse of DepositLuggage; passing null just clears the carried luggage.
    /// </summary>
    public void PickupLuggage(Transform luggage)
    {
        luggageTransform = luggage;
        if (!luggage)
            return;
        luggage.SetParent(Character.rightHand, false);
        RetractableHandle handle = luggage.GetComponent<RetractableHandle>();
        if (handle)
            handle.Retracted = false;
    }

    /// <summary>
    /// Weighing consumes the luggage: its object is destroyed and the reference cleared.
    /// </summary>
    protected void OnCustomerLuggageWeighted(Customer customer)
    {
        if (customer != this)
            return;

        if (luggageTransform)
            Destroy(luggageTransform.gameObject);
        luggageTransform = null;
    }

    public void ChangeState(BaseParam param)
    {
        _machine.changeState(param);
    }

    /// <summary>
    /// Closes the balloon, then moves on. If there is a next order, it reroutes through OnSpawn
    /// when that order's station wants an immediate walk, and otherwise switches straight to the
    /// order's param. After the last order it takes a free checkout spot, joins the checkout queue,
    /// or leaves angrily when that queue is full.
    /// </summary>
    public virtual void ValidateCurrentOrder(float delay = 0)
    {
        Character.CloseBalloon(false);
        Character.BalloonShift = Vector3.zero;
		

	    if (GetNextOrder() != null)
        {
            if(currentOrder.station.customersImmidiateWalk)
            {
				StartCoroutine(OnSpawn());
            }
            else
            {
				BaseParam param = GetCurrentOrderParam();
				_machine.changeState(param);
			}
        }
            
        else
        {
            // Free spot: releases the work station, shows the hearts at full alpha, reserves the
            // spot and walks to checkout with the spot param queued.
            CheckoutStation.Spot spot = CheckoutStation.Instance.GetFirstFreeSpot();
            if (spot != null)
            {
                currentStation.FreeStation();
                moodUI.canvasGroup.alpha = 1;
                spot.ReserveSpot(this);
                CustomerCheckoutParam param = new CustomerCheckoutParam(spot);
                EnqueueStateParam(param);
                currentStation = CheckoutStation.Instance;
                MoveToParam moveToCheckout = new MoveToParam(CheckoutStation.Instance);
                _machine.changeState(moveToCheckout);
                
            }
            else if (CheckoutStation.Instance.IsQueueFull())
            {
                StartCoroutine(AngryOnFullCheckout());
                
            }
            else
            {
                CheckoutStation.Instance.AddCustomerToQueue(this);
                AskForCheckoutParam param = new AskForCheckoutParam();
                _machine.changeState(param);
            }
        }
    }

    /// <summary>
    /// Hides the hearts, sets the angriness parameter to 2, waits WaitForDurationInLevel(2000) and
    /// then leaves through MoveToExit.
    /// </summary>
    private IEnumerator AngryOnFullCheckout()
    {
        HideMoodHearts();
        Character.AnimatorSetInt(CustomerMoodExpression.angrinessParamHash, 2);
        yield return new WaitForDurationInLevel(2000);
        MoveToExit();
        
    }

    public void DisplayMistake()
    {
        ServiceBalloon balloon = Character.GetBalloon() as ServiceBalloon;
        if (balloon)
            balloon.DisplayMistake();
    }

    /// <summary>
    /// The raised hand drives the handUp animator flag, and MoveToExit calls OnDeselected if the
    /// hand is still up.
    /// </summary>
    public void OnSelected()
    {
        handUp = true;
        HighlightBlink();
        Character.PlaySFX(Character.voicePack.customerSelected);
        
        GameEventSystem.Events.customerSelected.Invoke(this);

    }

    public void OnDeselected()
    {
        handUp = false;
        StopHighlightBlink();
        GameEventSystem.Events.customerDeselected.Invoke(this);
    }

    public bool RequiresHero()
    {
        if (TestRequireHeroFlag)
            return true;
        return _machine.currentState as AskForServiceState != null;

    }
    public bool IsAskingForStation()
    {
        return _machine.currentState as AskForStationState != null;
    }

    /// <summary>
    /// Returns the requested station kind only during AskForStationState;
    /// TryToSwapCustomersStations and ServeEveryone rely on it being null otherwise.
    /// </summary>
    public StationParameters IsAskingForWhichStation()
    {
        if (_machine.currentState as AskForStationState != null)
            return currentOrder.station;
        return null;
    }

    public void GiveWaitingStation(WaitingStation waitingStation)
    {
        if (!waitingStation)
            return;
        ClearStateQueue();
    }

    /// <summary>
    /// Refills and freezes the mood for the checkout wait, frees the work station, and walks to
    /// checkout with the spot param queued.
    /// </summary>
    public void GiveCheckoutSpot(CheckoutStation.Spot spot)
    {
        if (spot == null)
            return;
        mood.RefillCurrentHeart();
        mood.FreezeMood();
        ClearStateQueue();
        currentStation.FreeStation();
        CustomerCheckoutParam param = new CustomerCheckoutParam(spot);
        EnqueueStateParam(param);
        MoveToParam move = new MoveToParam(CheckoutStation.Instance);
        _machine.changeState(move);
    }

    /// <summary>
    /// Acts only during CustomerCheckoutState and is ignored otherwise.
    /// </summary>
    public void MoveToNextSpot(CheckoutStation.Spot spot)
    {
        CustomerCheckoutState state = _machine.currentState as CustomerCheckoutState;
        if (state == null)
            return;
        state.MoveToNextSpot(spot);
    }

    /// <summary>
    /// Queue stations can suppress this balloon through ShowBaloon.
    /// </summary>
    public void CreateStationBalloon(StationParameters theStation)
    {
        QueueStation queueStation = currentStation as QueueStation;

        if (queueStation != null && !queueStation.ShowBaloon)
            return;
        CurrentStationBalloon = BalloonManager.Instance.CreateStationBalloon(Character.GetBalloonAnchorPosition(), theStation);
        CurrentStationBalloon.Customer = this;
        CurrentStationBalloon.CheckTextRequest();
        Character.SetBalloon(CurrentStationBalloon);
    }

    /// <summary>
    /// Moves the balloon to the station's service anchor when one exists, even if theService is
    /// null. BigBarBalloon services get the large bar balloon, services whose name contains
    /// DeliveryTreatment pulse their color, and luggage services make the luggage station
    /// pointable.
    /// </summary>
    public void CreateServiceBalloon(Service theService)
    {
        if (currentStation.serviceBalloonPoint.anchor != null)
        {
            Character.BalloonShift = currentStation.serviceBalloonPoint.WorldPosition;
        }

        if (!theService)
            return;

        ServiceBalloon balloon;
        if (theService.BigBarBalloon)
        {
            balloon = BalloonManager.Instance.CreateBarServiceBalloon(Character.GetBalloonAnchorPosition(), theService, currentStation.ServiceBalloonType);
        }
        else balloon = BalloonManager.Instance.CreateServiceBalloon(Character.GetBalloonAnchorPosition(), theService, currentStation.ServiceBalloonType);

        if(theService.name.Contains("DeliveryTreatment"))
            balloon.GetComponent<ColorPulse>().enabled = true;
        if (theService is LuggageTreatment)
            LuggageStation.Instance.SetPointable(true);
        
        balloon.Customer = this;
        Character.SetBalloon(balloon);
    }

    public TweetBalloon CreateTweetBallon(BalloonParameters.BalloonPointer pointer, string textValue, string overrideAnchor = "", TweetBalloon prefab = null)
    {
        TweetBalloon balloon = BalloonManager.Instance.CreateTweetBalloon(Character.GetBalloonAnchorPosition(), pointer, textValue, null);
        return balloon;
    }

    /// <summary>
    /// Succeeds only when both customers ask for a station and each one stands at the station kind
    /// the other wants. Example: A sits at an X station asking for Y, and B sits at a Y station
    /// asking for X; each then walks to the other's station, which is reserved for them.
    /// </summary>
    public static bool TryToSwapCustomersStations(Customer customer1, Customer customer2)
    {
        StationParameters parameters1 = customer1.IsAskingForWhichStation();
        StationParameters parameters2 = customer2.IsAskingForWhichStation();
        if (!parameters1 || !parameters2)
        {
            return false;
        }

        Station station1 = customer2.currentStation;
        if (parameters1 != station1.parameters)
        {
            return false;
        }
        Station station2 = customer1.currentStation;
        if (parameters2 != station2.parameters)
        {
            return false;
        }

        (customer1._machine.currentState as AskForStationState).GoToStation(station1);
        (customer2._machine.currentState as AskForStationState).GoToStation(station2);
        station1.ReserveStation(customer1);
        station2.ReserveStation(customer2);

        return true;
    }




    /// <summary>
    /// Passing false stops Tick from updating the state machine and the mood.
    /// </summary>
    public void SetUpdatable(bool value)
    {
        notInSimpleGame = value;
    }




    /// <summary>
    /// characterRenderer is assigned in SetParameters.
    /// </summary>
    public void SetModelVisibility(bool isActive)
    {
        Character.characterRenderer.SetActive(isActive);
    }

    /// <summary>
    /// Jumps straight to ExitState without the station release and angry-exit steps of MoveToExit.
    /// </summary>
    public void Despawn()
    {
        _machine.changeState<ExitState>();
    }
}
