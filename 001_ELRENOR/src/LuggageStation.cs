/*
 * Runs a luggage drop-off station. Customers arriving here drop a luggage prop and join
 * queueForOnCharlieClickAction, and a station click sends the oldest of them to Charlie. When
 * Charlie himself arrives, he picks up the stored luggage and starts a work-clock timer.
 * stackCounter tracks waiting luggage; on levels listed in minigameAppearBalancings, more than one
 * raises a balloon and turns clicks into the luggage minigame, whose success zeroes the count.
 * Params must be a LuggageStationParameters before luggage is created or dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using UnityEngine;
using Object = UnityEngine.Object;

public class LuggageStation : Station
{
    public static LuggageStation Instance;
    
    [Header("Luggage Station")] 
    [AnchorRef(iconNameFunction = "clientIcon", mustBeOnNavmesh = true)]
    public AnchorReference charlieStartPoint;
    [AnchorRef(iconNameFunction = "clientIcon", mustBeOnNavmesh = true)]
    public AnchorReference charlieTransitionPoint;
    [AnchorRef(iconNameFunction = "clientIcon", mustBeOnNavmesh = true)]
    public AnchorReference balloonPoint;
    [SerializeField] private WorkClock_Gameplay workClockPrefab;
    [SerializeField] private RectTransform timerCanvas;
    /// <summary>
    /// Divided by Charlie's speed to get the pickup timer length.
    /// </summary>
    [SerializeField] private int charlieTravelCrutchTime;
    [SerializeField] private StartGame luggageMinigame;
    [SerializeField] private RectTransform balloonCanvas;
    [SerializeField] private ObjectiveBallon balloonPrefab;
    [SerializeField] private List<LevelBalancing> minigameAppearBalancings;

    [HideInInspector] public List<Customer> queueForOnCharlieClickAction = new List<Customer>();
    private List<AnimationPropsSettings> luggageList = new List<AnimationPropsSettings>();
    private List<AnchorPoint> anchors = new List<AnchorPoint>();
    private string charlieTakeLuggageId;
    /// <summary>
    /// Raised in CustomerLeaveLuggage, lowered by TakeBackLuggage and CharlieGoToLuggage, and
    /// zeroed by a won minigame.
    /// </summary>
    private int stackCounter;
    private StartGameWithClient aGame;
    /// <summary>
    /// Prefab name of the last started minigame, used to ignore finish events from other minigames.
    /// </summary>
    private string minigamePlayed;
    internal LuggageStationParameters Params;
    private ObjectiveBallon balloon;

    protected override void OnEnable()
    {
        for (var i = 0; i < customerPoints.Length; i++)
        {
            anchors.Add(customerPoints[i]);
        }

        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.startOfShift.AddListener(StartOfShift);
        }

        GameEventSystem.Events.miniGameFinished.AddListener(OnMinigameFinished, this);
        Instance = this;
    }

    protected override void OnDisable()
    {
        if (Instance != null)
        {
            Instance = null;
        }
        StopAllCoroutines();
    }

    public override void OnClicked()
    {
        base.OnClicked();

        // Overflow takes priority: while it holds, clicks start the minigame instead of serving
        // customers. With an empty queue, a click does nothing more.
        if (StackOverflow())
        {
            PlayMinigame();
        }
        else if (queueForOnCharlieClickAction.Count > 0)
        {
            var customer = queueForOnCharlieClickAction[0];
            Charlie.Instance.OnServiceBalloonClicked(customer);
            queueForOnCharlieClickAction.Remove(customer);
        }
    }
    
    private void Start()
    {
        Params = parameters as LuggageStationParameters;
        // Without these parameters, later reads of Params, such as in CreateLuggage, throw.
        if (Params == null)
        {
            Debug.LogError("Luggage Station Parameters should be assigned to luggage station!");
        }
    }

    private void StartOfShift(LevelComposition levelCompo)
    {
        if (Charlie.Instance != null)
        {
            Charlie.Instance.transform.position = charlieStartPoint.WorldPosition;
            Charlie.Instance.SetLookAt(charlieStartPoint.WorldDirection * 100, false);
        }
    }

    public void RemoveFromLuggageList(AnimationPropsSettings settings)
    {
        luggageList.Remove(settings);
    }

    private bool ShopMinigameAppear()
    {
        // Find returns null when the current level is absent, so the minigame appears only on
        // listed levels.
        var chance = minigameAppearBalancings.Find(o => o == LevelScheduler.Instance.CurrentLevel);
        return chance != null;
    }
    
    public AnimationPropsSettings CreateLuggage(string id)
    {
        // Integer Random.Range excludes the max, so any index from 0 to Count - 1 can be picked.
        // The settings are kept in luggageList so Charlie's pickup can find them by id.
        var temp = new AnimationPropsSettings
        {
            propPrefab = Params.LuggagePrefabs[UnityEngine.Random.Range(0, Params.LuggagePrefabs.Count)],
            keepInSceneAfterRelease = true,
            propScale = Vector3.one,
            rightHand = true,
            pickupExistingOne = true,
            id = id,
        };
        luggageList.Add(temp);
        return temp;
    }

    private void OnMinigameFinished(MiniGame miniGame)
    {
        // Only the minigame started by PlayMinigame counts, and only a positive SucceedEventScore
        // clears the waiting luggage.
        if (minigamePlayed != miniGame.name)
        {
            return;
        }

        if (miniGame.SucceedEventScore <= 0)
        {
            return;
        }
        stackCounter = 0;
        SetBalloon(false);
    }

    public override void CustomerHasArrived(Customer customer)
    {
        StartCoroutine(ProcessCustomerArrived(customer));
    }

    private void SetBalloon(bool open)
    {
        if (open)
        {
            if(balloon != null)
                return;

            balloon = BalloonManager.CreateBalloonFromPrefab(balloonPrefab, balloonCanvas, balloonPoint.WorldPosition);
        }
        else
        {
            if(balloon == null)
                return;
            balloon.Close(false);
            balloon = null;
        }
    }

    private IEnumerator ProcessCustomerArrived(Customer customer)
    {
        customer.ClearStateQueue();
        // A dead customer takes its luggage prop back and leaves without dropping anything, so the
        // counter is untouched.
        if (customer.mood.GetState() == CustomerMood.State.Dead)
        {
            customer.Character.AddProp(customer.Character.LuggageProp);
            customer.MoveToExit(false);
            yield break;
        }

        customer.ToIdle();

        yield return new WaitForEndOfFrame();
        if (customer is Charlie)
        {
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.PickupLuggageSFX, 
                ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
            StartCoroutine(Params.LeaveLuggageAnimation.PlayOn(customer.Character));
            yield return new WaitForSeconds(0.4f);
            // The 0.4 s wait matches the drop delay in CustomerLeaveLuggage. Find returns null if
            // no luggage has charlieTakeLuggageId.
            var luggage = luggageList.Find(o => o.id == charlieTakeLuggageId);
            customer.Character.AddProp(luggage);
            StartCoroutine(Charlie.Instance.GoToExit());
            // A crutch time of 12 at speed 4 gives a timer of 3.
            var timing = Mathf.RoundToInt(charlieTravelCrutchTime / Charlie.Instance.Speed);
            StartTimer(timing);
        }
        else
        {
            StartCoroutine(CustomerLeaveLuggage(customer));
        }
    }

    public void TakeBackLuggage(Customer customer)
    {
        // Lowering the count can take it back under the threshold, so the balloon is re-evaluated
        // at once.
        stackCounter--;
        SetBalloon(StackOverflow());
        var param = new MoveToParam(this);
        customer.MoveTo(param);
    }

    public void SendCustomerToLuggageDrop(Customer customer)
    {
        // Takes the first free anchor. Once every anchor is taken all are freed, so with three
        // anchors the fourth customer reuses the first.
        var point = anchors.Find(o => o.takenByLuggage == false);
        customer.Character.luggageArrivePoint = point;
        var param = new MoveToParam(this);
        customer.MoveTo(param);
        point.takenByLuggage = true;
        if (anchors.All(o => o.takenByLuggage == true))
        {
            foreach (var anchorPoint in anchors)
            {
                anchorPoint.takenByLuggage = false;
            }
        }
    }

    public bool StackOverflow()
    {
        // Needs the level flag and at least two waiting drops: a count of 1 returns false and 2
        // returns true.
        if (!ShopMinigameAppear()) return false;
        return stackCounter > 1;
    }

    public void PlayMinigame()
    {
        aGame = new StartGameWithClient();
        aGame.gameToStart = luggageMinigame;
        aGame.Execute();
        // Recorded so OnMinigameFinished can match the finish event by name.
        minigamePlayed = luggageMinigame.gamePrefab.name;
    }
    
    public void CharlieGoToLuggage(Customer customer, string id)
    {
        stackCounter--;
        customer.ClearStateQueue();
        // Charlie walks to the transition point first, and the move to the station is queued to
        // follow.
        var first = new MoveToParam(charlieTransitionPoint);
        var second = new MoveToParam(this);
        customer.MoveTo(first);
        customer.EnqueueStateParam(second);
        charlieTakeLuggageId = id;
    }

    public override AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character)
    {
        // Returns the anchor reserved in SendCustomerToLuggageDrop instead of searching for the
        // nearest point.
        return character.Character.luggageArrivePoint; 
    }

    private IEnumerator CustomerLeaveLuggage(Customer customer)
    {
        stackCounter++;
        SetBalloon(StackOverflow());
        var character = customer.GetComponent<Character>();
        StartCoroutine(Params.LeaveLuggageAnimation.PlayOn(character));
        yield return new WaitForSeconds(0.4f);
        character.DropProp(Params.ShiftLuggage);
        StartCoroutine(customer.OnSpawn());
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.LuggageDropSFX,
            ScriptableObjectSingleton<GameParameters>.Instance.customerAMG);
        // Queued last, so a click reaches this customer only after its luggage has been dropped.
        queueForOnCharlieClickAction.Add(customer);
    }

    public void SetPointable(bool value)
    {
        pointable.enabled = value;
    }

    private void StartTimer(int endTime)
    {
        var timer = Instantiate(workClockPrefab, timerCanvas);
        // The timer spans level time from now to now plus endTime, and the sound fires after that
        // same span.
        timer.StartTime = LevelScheduler.levelTime;
        timer.EndTime = timer.StartTime + endTime;
        CustomInvoke.Invoke(this, () =>
        {
            // The Unity null check skips the sound if the station was destroyed during the wait.
            if (this)
                SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.PickupLuggageSFX,
                    ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
        }, timer.EndTime - timer.StartTime);
    }
}
