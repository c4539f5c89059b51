/*
 * Shows a customer's requested service as a balloon whose filler drains over the service's
 * quick-service time. InitWithService picks one filler variant by ServiceBalloonType, shows either
 * a single sprite or a grid of product sprites, and tints the filler by the kind of hero game.
 * Update compares LevelScheduler.levelTime each frame with the start and end times set by
 * InitWithService or OverrideEndTime. Clicks and hovers go to the assigned Customer or its current
 * station. DisplayMistake runs a blink coroutine, and closing a bar checkout balloon plays a
 * checkmark-then-checkout sequence before the base close.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ServiceBalloon : Balloon
{
    /// <summary>
    /// One entry per ServiceBalloonType; InitWithService shows the matching entry's objects and,
    /// unless this is a bar checkout balloon, adopts its filler, error image and pointable in place
    /// of the serialized ones.
    /// </summary>
    [System.Serializable]
    public class FillImage
    {
        public ServiceBalloonType ServiceBalloonType;
        public Image Image;
        public Image ErrorImage;
        public GameObject FillObject;
        public GameObject BalloonInside;
        public float PointableShift;
        public UIPointable Pointable;
    }

    [SerializeField] private Image serviceImage;
    [SerializeField] private Image quickServiceFiller;
    [SerializeField] private Image errorImage;
    [SerializeField] private GridLayoutGroup grid;
    [SerializeField] private List<Image> gridImages;
    [SerializeField] private RectTransform gridAdjustTransforms;
    [SerializeField] private float balloonDefaultWidth = 131f;
    [SerializeField] private List<FillImage> fillImages;
    [SerializeField] private bool isBarCheckoutBalloon;
    [SerializeField] private GameObject checkoutSprite;
    [SerializeField] private GameObject checkmarkSprite;
    [SerializeField] private TextMeshProUGUI checkoutScoreText;
    /// <summary>
    /// Set by other code; OnClicked logs an error and the hover handlers return early while it is
    /// unset.
    /// </summary>
    [HideInInspector] public Customer Customer;

    private Service service;
    /// <summary>
    /// Both times are in LevelScheduler.levelTime units; Update shows (serviceEndTime - now) /
    /// quickServiceTime as the filler fraction.
    /// </summary>
    private int serviceStartTime;
    private int serviceEndTime;
    /// <summary>
    /// Set when the countdown reaches its end so Update stops writing fillAmount; InitWithService
    /// clears it so a re-initialized balloon drains again.
    /// </summary>
    private bool fillIsEmpty;
    private Coroutine coErrorBlink;
    /// <summary>
    /// Keeps the checkout sequence from starting a second time.
    /// </summary>
    private bool closing;
    /// <summary>
    /// Set by the first Close call; later calls return at once, so Close runs its body at most once
    /// per instance.
    /// </summary>
    bool crashTest = false;

    public void ReplaceWithFakeService(Sprite replacementSprite, List<Service> unavailable)
    {
        // A null list applies the swap unconditionally; otherwise it applies only when this
        // balloon's service is in the list.
        if (unavailable != null && !unavailable.Contains(service)) return;
        
        // A null replacement restores the service's own balloon sprite.
        ChangeBalloonDisplayedSprite(replacementSprite ? replacementSprite : service.GetBalloonSprite());
    }

    /// <summary>
    /// Restarts the countdown from the current level time with a new length and returns this for
    /// chaining. It must run after InitWithService, which would otherwise overwrite both times. The
    /// filler ratio still divides by service.quickServiceTime.
    /// </summary>
    public ServiceBalloon OverrideEndTime(int newDuration)
    {
        serviceStartTime = LevelScheduler.levelTime;
        serviceEndTime = serviceStartTime + newDuration;
        return this;
    }

    public void InitWithService(Service theService, ServiceBalloonType type)
    {
        service = theService;
        serviceStartTime = LevelScheduler.levelTime;
        serviceEndTime = serviceStartTime + theService.quickServiceTime;

        // Every variant is visited: the matching one is shown and all others are hidden, so a type
        // with no entry hides every variant and leaves the previous filler and pointable in place.
        foreach (var fillImage in fillImages)
        {
            if (fillImage.ServiceBalloonType == type)
            {
                fillImage.FillObject.SetActive(true);
                fillImage.BalloonInside.SetActive(true);
                
                if (!isBarCheckoutBalloon)
                {
                    quickServiceFiller = fillImage.Image;
                    // The old pointable is disabled before its reference is replaced, so only the
                    // chosen variant's pointable stays enabled.
                    pointable.enabled = false;
                    pointable = fillImage.Pointable;
                    errorImage = fillImage.ErrorImage;
                    pointable.enabled = true;
                }
            }
            else
            {
                fillImage.FillObject.SetActive(false);
                fillImage.BalloonInside.SetActive(false);
            }
        }

        fillIsEmpty = false;

        if (theService is ProductRequest)
        {
            var pr = theService as ProductRequest;
            // Zero or one product uses the single service sprite; two or more go to the grid, one
            // cell per product sprite.
            if (pr.products.Count <= 1)
            {
                ChangeBalloonDisplayedSprite(theService.GetBalloonSprite());
            }
            else
            {
                var sprites = new List<Sprite>();
                for (var i = 0; i < pr.products.Count; i++)
                {
                    sprites.Add(pr.products[i].sprite);
                }

                InitWithMultiSprites(sprites);
            }
        }
        else
        {
            // Other services use the grid only when they expose more than one sprite.
            if (theService.MultiSprites.Count > 1)
            {
                InitWithMultiSprites(theService.MultiSprites);
            }
            else
                ChangeBalloonDisplayedSprite(theService.GetBalloonSprite());
        }

        // Runs after the variant swap, so it activates the chosen variant's pointable.
        pointable.ActivateUIPointable(parentCanvas.transform.position, true);

        // A hero service with a game tints the filler by whether its game prefab is a MiniGame;
        // every other case uses the default fill color.
        var hero = theService as HeroService;
        if (hero && hero.HasGame())
        {
            if (hero.resultGame.gamePrefab is MiniGame)
                quickServiceFiller.color = GameParameters.Instance.miniGameFillColor;
            else
                quickServiceFiller.color = GameParameters.Instance.simpleGameFillColor;
        }
        else
        {
            quickServiceFiller.color = GameParameters.Instance.defaultFillColor;
        }
        
        GameEventSystem.Events.onServiceBalloonCreated.Invoke(gameObject);
    }

    public void InitWithMultiSprites(List<Sprite> sprites)
    {
        // Width is one cell per sprite plus 20 of padding, e.g. 3 sprites in 40-wide cells give
        // 140; fewer than two sprites or a big bar balloon keep balloonDefaultWidth.
        var width = service.BigBarBalloon ? balloonDefaultWidth : grid.cellSize.x * sprites.Count + 20f;
        var originalOffset = gridAdjustTransforms.sizeDelta.y;
        // Height is one cell per sprite plus 76, e.g. 3 sprites in 50-high cells give 226. Only
        // big bar balloons use it.
        var height = grid.cellSize.y * sprites.Count + 76f;
        if (sprites.Count < 2) width = balloonDefaultWidth;
        if (service.BigBarBalloon)
        {
            gridAdjustTransforms.sizeDelta =
                new Vector2(gridAdjustTransforms.sizeDelta.x, height);
            // Moves the transform down by exactly the amount its height grew beyond the original,
            // e.g. 226 against an original of 150 gives a y of -76.
            gridAdjustTransforms.anchoredPosition =
                new Vector3(gridAdjustTransforms.anchoredPosition.x, -(height - originalOffset));
            grid.transform.localPosition = new Vector2(grid.transform.localPosition.x, sprites.Count > 1 ? -130f : -80f);
        }
        else
        {
            gridAdjustTransforms.sizeDelta = new Vector2(width, gridAdjustTransforms.sizeDelta.y);
        }

        // All cells are hidden first, so cells left from a longer earlier list don't stay visible.
        // gridImages must hold at least as many images as there are sprites.
        foreach (var gridImage in gridImages)
        {
            gridImage.gameObject.SetActive(false);
        }

        for (var i = 0; i < sprites.Count; i++)
        {
            gridImages[i].gameObject.SetActive(true);
            gridImages[i].sprite = sprites[i];
        }

        // The single service image is turned off because the grid replaces it.
        serviceImage.enabled = false;
    }

    public override void ChangeBalloonDisplayedSprite(Sprite newSprite)
    {
        serviceImage.sprite = newSprite;
    }

    void Update()
    {
        // While the cinematic loader reports pause, the filler is not updated at all.
        if (InGameCinematicSceneLoader.Instance.Pause) return;

        if (!fillIsEmpty)
        {
            if (LevelScheduler.levelTime < serviceEndTime)
            {
                // Fraction of the service time left, e.g. end 10000, now 7000 and quickServiceTime
                // 4000 give 0.75.
                var fillAmount = (float) (serviceEndTime - LevelScheduler.levelTime) / service.quickServiceTime;
                quickServiceFiller.fillAmount = fillAmount;
            }
            else
            {
                fillIsEmpty = true;
                quickServiceFiller.fillAmount = 0f;
            }
        }
    }


    public void OnClicked()
    {
        if (Customer != null)
        {
            // Money delivery customers validate their order directly, passing 0f; everyone else
            // raises serviceBalloonClicked with the customer.
            if (Customer.IsMoneyDeliveryGuy)
            {
                Customer.GetComponent<DeliveryGuy>().ValidateCurrentOrder(0f);
            }
            else
            {
                GameEventSystem.Events.serviceBalloonClicked.Invoke(Customer);
            }
        }
        else
            Debug.LogError("Station balloon was clicked but it has no customer");
    }

    public void OnPointerEnter()
    {
        if (!Customer) return;
        if (!Customer.currentStation) return;


        // On an occupied station, a persistent customer or one asking for a station gets the
        // hover; in every other case the station gets it.
        if (Customer.currentStation.IsOccupied() &&
            Customer.Parameters.IsPersistant())
            Customer.OnPointerEnter();
        else if (Customer.currentStation.IsOccupied() &&
                 Customer.IsAskingForStation())
            Customer.OnPointerEnter();
        else
            Customer.currentStation.OnPointerEnter();
    }

    public void OnPointerExit()
    {
        if (!Customer) return;
        if (!Customer.currentStation) return;

        if (Customer.currentStation.IsOccupied() &&
            Customer.IsAskingForStation())
            Customer.OnPointerExit();
        else
            Customer.currentStation.OnPointerExit();
    }

    public void DisplayMistake()
    {
        // Stopping the running blink first makes a repeated mistake restart the blink instead of
        // running two coroutines that write the same colors.
        if (coErrorBlink != null)
            StopCoroutine(coErrorBlink);
        coErrorBlink = StartCoroutine(ErrorBlink());
    }

    IEnumerator ErrorBlink()
    {
        var errorColor = GameParameters.Instance.errorBlinkColor;
        Color colorWithExplode = Color.white;

        // oneBlinkDuration is in milliseconds; each blink spends half of it fading the error
        // image's alpha from 0 up to 0.8 and the other half fading it back, e.g. 400 ms gives 0.2
        // s each way.
        var blinkDuration = GameParameters.Instance.oneBlinkDuration / 1000f;

        serviceImage.color = colorWithExplode;
        for (var i = GameParameters.Instance.numberOfBlinks; i > 0; i--)
        {
            var startTime = Time.time;
            while (Time.time - startTime < blinkDuration / 2)
            {
                errorColor.a = colorWithExplode.b = colorWithExplode.g =
                    Mathf.Lerp(0f, 0.8f, (Time.time - startTime) / (blinkDuration / 2));

                errorImage.color = errorColor;

                yield return null;
            }

            startTime = Time.time;
            while (Time.time - startTime < blinkDuration / 2)
            {
                errorColor.a = colorWithExplode.b = colorWithExplode.g =
                    Mathf.Lerp(0.8f, 0f, (Time.time - startTime) / (blinkDuration / 2));

                errorImage.color = errorColor;

                yield return null;
            }
        }

        // Restores the service image's tint after the last blink.
        serviceImage.color = Color.white;
    }


    public override void Close(bool isForced = false)
    {
        if (crashTest) return;

        crashTest = true;

        // Bar checkout balloons play the checkout sequence unless the customer is rage-quitting or
        // the close is forced; all other closes go straight to the base.
        if (isBarCheckoutBalloon && !Customer.IsRageQuitNow && !isForced)
        {
            StartCoroutine(CheckoutCloseCoroutine());
        }
        else
        {
            base.Close(isForced);
        }
    }
    
    /// <summary>
    /// Hides the service image, grid and filler, shows the checkmark for 500 and then the checkout
    /// sprite for 1000 level-duration units, then calls the base close directly with isForced true.
    /// </summary>
    IEnumerator CheckoutCloseCoroutine()
    {
        if (closing) yield break;
        closing = true;
        serviceImage.gameObject.SetActive(false);

        checkmarkSprite.SetActive(true);
        grid.gameObject.SetActive(false);
        quickServiceFiller.gameObject.SetActive(false);

        yield return new WaitForDurationInLevel(500);

        checkmarkSprite.SetActive(false);
        checkoutSprite.SetActive(true);

        yield return new WaitForDurationInLevel(1000);
        
        base.Close(true);
    }

    private void SetScore(int score)
    {
        checkoutScoreText.text = "+" + score.ToString();
    }
}
