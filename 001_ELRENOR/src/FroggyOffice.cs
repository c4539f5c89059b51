/*
 * An office pet, frog or cat, that works through a per-level list of actions: asking for food with
 * a timed balloon, or walking to a shared photo corner where a click starts a photo minigame. At
 * shift start the config whose Balancing matches the level is chosen, falling back to
 * defaultConfig, and ProcceedNextAction starts the first action. The balloon timeout and finished
 * feeding work each start the next one. A static lock lets only one pet sit in the photo corner at
 * a time, and the Tutor methods replay the walks without balloons, the lock or the blocked state.
 */
using ELRENOR;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FroggyOffice : ProductButton
{
    [SerializeField] private float ToFloorMoveDuration;
    [SerializeField] private float ToPhotoFloorMoveDuration;
    [SerializeField] private float ToPhotoPlaceMoveDuration;
    [SerializeField] private int fillDuration;
    [SerializeField] private int points;

    [SerializeField] private ObjectiveBallon balloonPrefab;
    [SerializeField] private ObjectiveBallon photoCornerBalloonPrefab;
    [SerializeField] private Transform canvas;
    [SerializeField] private Product askedProduct;
    [SerializeField] private Transform walkPoint_base;
    [SerializeField] private Transform walkPoint_photo;
    [SerializeField] private Transform seatPoint_photo;
    [SerializeField] private Animator animator;
    /// <summary>
    /// Selects cat animation states and the final scale reset. The value is copied into the static
    /// IsCat when this pet heads to the photo corner.
    /// </summary>
    [SerializeField] public bool isCat = false;
    [SerializeField] StartGame photoCornerMinigame;
    [SerializeField] OfficePetBalancingData defaultConfig;
    [SerializeField] OfficePetBalancingData[] balancingData;

    [AnchorRef(iconName = "balloon")]
    [SerializeField]
    public AnchorReference balloonPoint;

    [AnchorRef(iconName = "photoCorner")]
    [SerializeField]
    public AnchorReference photoPointBalloon;

    private bool blocked;
    private ObjectiveBallon balloon;

    private Coroutine closeRoutine;
    private bool noItem;

    private bool levelFinished;
    private bool isInPhotoCorner = false;
    public static bool IsCat = false;
    /// <summary>
    /// Shared lock on the photo corner. It is set when a pet starts toward the corner and cleared
    /// once the pet leaves the seat on the way back. Every OnEnable resets it, freeing the corner
    /// for all pets.
    /// </summary>
    public static bool IsPhotoCornerBusy = false;
    /// <summary>
    /// Captured in OnEnable before any movement, so it is the final target of the walk back.
    /// </summary>
    private Vector3 seatPoint_base;

    private string minigamePlayed;
    private Coroutine goBackRoutine;

    private OfficePetBalancingData currentConfig;
    /// <summary>
    /// Position in currentConfig.actionsList of the next action. It only grows, so once it passes
    /// the end no further action starts.
    /// </summary>
    private int index = 0;

    /// <summary>
    /// Per-level pet script: the ordered actions, the level balancing it applies to, and the
    /// level-time delays before a food balloon and before a photo walk.
    /// </summary>
    [System.Serializable]
    public class OfficePetBalancingData
    {
        public enum PetAction
        {
            Food,
            Photo
        }

        public PetAction[] actionsList;
        public LevelBalancing Balancing;
        public int AskFoodDelay;
        public int PhotoRequestDelay;

    }

    protected override void OnEnable()
    {
        IsPhotoCornerBusy = false;

        using (GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;

            events.startOfShift.AddListener(StartOfShift);
            events.heroArrivedAtDestination.AddListener(OnHeroArrivedAtDestination);
            events.levelFinished.AddListener(EndOfShift);
            events.miniGameFinished.AddListener(MinigameFinished);
        }

        blocked = true;
        pointable.enabled = false;

        seatPoint_base = transform.localPosition;

        base.OnEnable();
    }

    private void ProcceedNextAction()
    {
        if (index >= currentConfig.actionsList.Length)
        {
            return;
        }
        OfficePetBalancingData.PetAction currentAction = currentConfig.actionsList[index];
        // A food action opens a balloon after AskFoodDelay. A photo action starts the corner walk
        // after PhotoRequestDelay.
        if (currentAction == OfficePetBalancingData.PetAction.Food)
        {
            StartCoroutine(PopupEnabliing());
        }
        else
        {
            CustomInvoke.Invoke(this, () =>
            {
                StartCoroutine(MovePetToThePhotoCorner());
            }, currentConfig.PhotoRequestDelay);

        }
        // The index advances when an action is scheduled, not when it completes. With [Food,
        // Photo], the first call runs Food and sets index to 1. The next call, from the food
        // timeout or finished work, runs Photo and sets it to 2, and later calls return at once.
        index++;

    }

    private void MinigameFinished(MiniGame minigame)
    {
        // Minigames started by other buttons raise this event too, so only the one whose prefab
        // name this pet recorded is handled.
        if (minigame.name != minigamePlayed)
            return;

        // A positive success score gives 20 SMC points at the pet and extends the hero's service
        // chain combo.
        if (minigame.SucceedEventScore > 0)
        {
            SmcManager.Instance.AnySMCScore(transform.position, 20);
            Hero.Instance.IncreaseServiceChainCombo();
        }

        minigamePlayed = string.Empty;
        MovePetBack();
        isInPhotoCorner = false;
        pointable.enabled = false;
    }
    private void StartOfShift(LevelComposition arg0)
    {
        if (!gameObject.activeSelf)
            return;

        // The first entry whose Balancing equals the level's is used. If none match,
        // FirstOrDefault gives null and defaultConfig is used.
        OfficePetBalancingData balancingDataToUse = balancingData.FirstOrDefault(x => x.Balancing == arg0.balancing);
        if (balancingDataToUse != null)
        {
            currentConfig = balancingDataToUse;
        }
        else
        {
            currentConfig = defaultConfig;
        }

        ProcceedNextAction();
    }

    private IEnumerator PopupEnabliing()
    {
        yield return new WaitForDurationInLevel(currentConfig.AskFoodDelay);
        blocked = false;
        pointable.enabled = true;
        SetBalloon(true, fillDuration);
    }

    private void OnHeroArrivedAtDestination(ICharacterDestination destination)
    {
        // Arriving while carrying the asked product plays the eating sound and closes the food
        // balloon.
        if (destination as GameButton == this && Hero.Instance.Inventory.Contains(askedProduct))
        {
            ScriptableObjectSingleton<GameParameters>.Instance.FrogEatingSFX.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
            SetBalloon(false, 0);
        }
    }

    public override void OnClicked()
    {
        if (blocked)
            return;

        GameEventSystem.Events.gameButtonClicked.Invoke(this);

        // In the corner, a click starts the photo minigame and records its prefab name for
        // MinigameFinished. It then closes the balloon and cancels the scheduled walk back, so the
        // pet stays until the minigame ends.
        if (isInPhotoCorner)
        {
            var aGame = photoCornerMinigame;
            var aGameExecutable = new StartGameWithClient
            {
                gameToStart = aGame
            };
            minigamePlayed = aGame.gamePrefab.name;
            aGameExecutable.Execute(false, false);

            SetBalloon(false, 0);
            StopCoroutine(goBackRoutine);
            goBackRoutine = null;
            return;
        }

        if (!Hero.Instance.Inventory.Contains(askedProduct))
        {
            Hero.Instance.FakeMistake();
            ErrorBlink();
            return;
        }

        GameEventSystem.Events.productClicked.Invoke(this);
        // Stopping the timeout keeps it from starting the next action. OnWorkFinished does that
        // once the feeding completes.
        StopCoroutine(closeRoutine);
        blocked = true;
    }

    protected void SetBalloon(bool open, int fillTime = 0)
    {
        if (levelFinished) return;

        if (open)
        {
            // The corner flag picks both prefab and anchor, so isInPhotoCorner must be set before
            // opening.
            ObjectiveBallon balloonPrefabToUse = isInPhotoCorner ? photoCornerBalloonPrefab : balloonPrefab;
            balloon = Instantiate(balloonPrefabToUse, canvas);
            balloon.gameObject.SetActive(true);
            AnchorReference pointToUse = isInPhotoCorner ? photoPointBalloon : balloonPoint;
            balloon.transform.position =
                new Vector3(pointToUse.WorldPosition.x, pointToUse.WorldPosition.y, canvas.transform.position.z);
            balloon.InitFillAnimation(fillTime);

            // On timeout, the balloon closes if it still exists and the next action starts. Only a
            // food click cancels this timer, so after a photo-corner click it still fires after
            // fillTime.
            closeRoutine = CustomInvoke.Invoke(this, () =>
            {
                if (balloon)
                {
                    balloon.Close(false);
                }

                ProcceedNextAction();
                blocked = true;
            }, fillTime);
        }
        else
        {
            if (balloon != null)
            {
                balloon.Close(false);
            }
            blocked = true;
            pointable.enabled = false;
        }
    }

    public override bool CanHeroWorkOnButton(Hero hero)
    {
        // A hero without the asked product is refused, and a new food balloon is scheduled after
        // AskFoodDelay.
        bool canHeWork = hero.Inventory.Contains(askedProduct);
        if (!canHeWork)
        {
            StartCoroutine(PopupEnabliing());
        }
        return canHeWork;
    }

    protected override void OnWorkFinished(GameButton theItemButton)
    {
        if (theItemButton != this) return;

        AutoSingleton<ScoreSystem>.Instance.IncreaseScore(points);
        VFXManager.Instance.PopHeartFromGameButtoToScore(this);
        Hero.Instance.IncreaseServiceChainCombo();
        ProcceedNextAction();
        blocked = true;

        // One instance of the asked product is taken from the hero's inventory and announced as
        // consumed. An empty result only logs an error.
        var inventory = Hero.Instance.Inventory;
        List<Product> productToRemove;
        List<Product> products = new List<Product>();
        products.Add(askedProduct);
        productToRemove = inventory.GetProducts(products);
        if (productToRemove.Count > 0)
        {
            GameEventSystem.Events.inventoryProductConsumed.Invoke(productToRemove[0]);
        }
        else
        {
            Debug.LogError("KEROOOOOO");
        }

    }

    private void EndOfShift()
    {
        levelFinished = true;
        if (balloon != null)
        {
            balloon.Close(false);
        }
    }

    /// <summary>
    /// Multiplies the current value and truncates, so 15 points with 1.5 gives 22. Repeated calls
    /// compound.
    /// </summary>
    public void SetPointsModifyer(float modifyer)
    {
        points = (int)(points * modifyer);
    }

    /// <summary>
    /// Scales fillDuration the same way, for example 4000 with 0.75 gives 3000. This also shortens
    /// how long the pet stays in the photo corner.
    /// </summary>
    public void SetDropTimeModifyer(float modifyer)
    {
        fillDuration = (int)(fillDuration * modifyer);
    }

    /// <summary>
    /// Waits one frame at a time while the corner is held, then takes the lock and chains three
    /// tweens: to the floor point, the photo floor point and the photo seat. Only after the last
    /// leg does the pet become clickable with a photo balloon, and a walk back is scheduled after
    /// fillDuration.
    /// </summary>
    public IEnumerator MovePetToThePhotoCorner()
    {
        if (IsPhotoCornerBusy)
        {
            while (IsPhotoCornerBusy)
            {
                yield return null;
            }
        }

        IsCat = isCat;
        var state = isCat ? "Cat_Jump_Left" : "froggy_jump";
        this.animator.CrossFade(state, .001f);
        IsPhotoCornerBusy = true;
        LeanTween.move(this.gameObject, walkPoint_base, ToFloorMoveDuration)
            .setOnComplete(() =>
            {
                if (isCat)
                {
                    this.animator.CrossFade("Cat_Walk", .01f);
                }
                LeanTween.move(this.gameObject, walkPoint_photo, ToPhotoFloorMoveDuration)
                    .setOnComplete(() =>
                    {
                        if (isCat)
                        {
                            this.animator.CrossFade("Cat_Jump_Left", .01f);
                        }
                        LeanTween.move(this.gameObject, seatPoint_photo, ToPhotoPlaceMoveDuration)
                            .setOnComplete(() =>
                            {
                                var idleState = isCat ? "IdleCat" : "IdleFroggy";
                                this.animator.CrossFade(idleState, .1f);
                                isInPhotoCorner = true;
                                pointable.enabled = true;
                                SetBalloon(true, fillDuration);
                                blocked = false;
                                goBackRoutine = CustomInvoke.Invoke(this, () =>
                                {
                                    MovePetBack();
                                }, fillDuration);

                            });
                    });
            });
    }

    /// <summary>
    /// Reverses the corner walk through the same points with matching durations and releases the
    /// lock after the first leg. The pet ends blocked and unpointable at its base seat. A cat's
    /// scale becomes 0.8 on x and y, with z 0 from the two-argument Vector3.
    /// </summary>
    public void MovePetBack()
    {
        goBackRoutine = null;
        IsCat = false;
        isInPhotoCorner = false;
        var state = isCat ? "Cat_Jump_Right" : "froggy_jump";
        this.animator.CrossFade(state, .01f);
        LeanTween.move(this.gameObject, walkPoint_photo, ToPhotoPlaceMoveDuration)
            .setOnComplete(() =>
            {
                IsPhotoCornerBusy = false;
                if (isCat)
                {
                    this.animator.CrossFade("Cat_Walk_Right", .01f);
                }
                LeanTween.move(this.gameObject, walkPoint_base, ToPhotoFloorMoveDuration)
                    .setOnComplete(() =>
                    {
                        if (isCat)
                        {
                            this.animator.CrossFade("Cat_Jump_Right", .01f);
                        }
                        LeanTween.move(this.gameObject, seatPoint_base, ToFloorMoveDuration)
                            .setOnComplete(() =>
                            {
                                var idleState = isCat ? "IdleCat" : "IdleFroggy";
                                this.animator.CrossFade(idleState, .1f);
                                if (isCat)
                                {
                                    this.transform.localScale = new Vector3(.8f,.8f);
                                }
                                blocked = true;
                                pointable.enabled = false;
                            });
                    });
            });
    }

    public void TutorMoveToPhoto()
    {
        animator.CrossFade("froggy_jump", .01f);

        LeanTween.move(gameObject, walkPoint_base, ToFloorMoveDuration)
          .setOnComplete(() =>
          {
              LeanTween.move(gameObject, walkPoint_photo, ToPhotoFloorMoveDuration)
                  .setOnComplete(() =>
                  {
                      LeanTween.move(gameObject, seatPoint_photo, ToPhotoPlaceMoveDuration)
                          .setOnComplete(() =>
                          {
                              animator.CrossFade("IdleFroggy", .1f);
                          });
                  });
          });
    }

    public void TutorMoveBack()
    {
        animator.CrossFade("froggy_jump", .01f);

        LeanTween.move(gameObject, walkPoint_photo, ToPhotoPlaceMoveDuration)
          .setOnComplete(() =>
          {
              LeanTween.move(gameObject, walkPoint_base, ToPhotoFloorMoveDuration)
                  .setOnComplete(() =>
                  {
                      LeanTween.move(gameObject, seatPoint_base, ToFloorMoveDuration)
                          .setOnComplete(() =>
                          {
                              animator.CrossFade("IdleFroggy", .1f);
                          });
                  });
          });
    }

    /// <summary>
    /// cancelAll stops every LeanTween tween, not only this pet's. The pet is then snapped back to
    /// its base seat almost at once.
    /// </summary>
    public void TutorReset()
    {
        LeanTween.cancelAll();
        animator.CrossFade("IdleFroggy", .1f);
        LeanTween.move(gameObject, seatPoint_base, .001f);
    }
}
