/*
 * Shows the station a customer wants as a balloon, with a filler that drains over the
 * quick-service time of the first service in the station parameters. InitWithStationParameters
 * picks the normal or upgraded sprite, starts the countdown and optionally the thinking dots, and
 * Update drains the filler. Clicks and hovers are routed to the customer or its station.
 * CheckTextRequest can switch lift balloons from the sprite to a floor number that LiftStation
 * generates.
 */
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StationBalloon : Balloon
{
    [SerializeField] private Image stationImage;
    [SerializeField] private Image quickServiceFiller;
    [HideInInspector] public Customer Customer;

    [SerializeField] GameObject thinkingDotAnimation;

    [SerializeField] TextMeshProUGUI textRequest;
    
    private Service service;
    private int serviceStartTime;
    private int serviceEndTime;
    private bool fillIsEmpty;
    private StationParameters stationsParams;

    public void InitWithStationParameters(StationParameters parameters)
    {
        var sprite = parameters.balloonSprite;
        var s = Station.GetBestAvailableStationWithParameters(parameters);
        // The upgrade sprite is used only when a best available station exists, has been upgraded
        // at least once and an upgrade sprite is set.
        if (s != null && s.CurrentUpgradeLevel > 0 && parameters.upgradeBalloonSprite != null)
        {
            sprite = parameters.upgradeBalloonSprite;
        }

        stationsParams = parameters;
        // The filler is enabled before the sprite change because a null sprite hides it again.
        quickServiceFiller.gameObject.SetActive(true);
        ChangeBalloonDisplayedSprite(sprite);
        pointable.ActivateUIPointable(parentCanvas.transform.position, true);
        StartAnimation(parameters.animateThinkingDots);

        // The countdown uses services[0], so parameters.services must not be empty.
        service = parameters.services[0];
        serviceStartTime = LevelScheduler.levelTime;
        serviceEndTime = serviceStartTime + parameters.services[0].quickServiceTime;
    }

    void Update()
    {
        if (!fillIsEmpty)
        {
            if (LevelScheduler.levelTime < serviceEndTime)
            {
                // The same fraction of time left as on service balloons, e.g. 3000 left of a 4000
                // service gives 0.75.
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

    public void StartAnimation(bool start)
    {
        thinkingDotAnimation.SetActive(start);
    }

    public override void ChangeBalloonDisplayedSprite(Sprite newSprite)
    {
        stationImage.sprite = newSprite;

        // A null sprite also hides the filler, so a balloon without a sprite shows no countdown.
        if (newSprite == null)
        {
            quickServiceFiller.gameObject.SetActive(false);
        }
    }

    public void OnClicked()
    {
        if (Customer != null)
            GameEventSystem.Events.stationBalloonClicked.Invoke(Customer);
        else
            Debug.LogError("Station balloon was clicked but it has no customer");
    }

    public void OnPointerEnter()
    {
        if (Customer == null) return;
        if (!Customer.currentStation)
        {
            Debug.LogError("Customer " + Customer.name + "has no station");
            return;
        }


        // On an occupied station, a customer asking for a station gets the hover; otherwise the
        // station gets it.
        if (Customer.currentStation.IsOccupied() &&
            Customer.IsAskingForStation())
            Customer.OnPointerEnter();
        else
            Customer.currentStation.OnPointerEnter();
    }

    public void OnPointerExit()
    {
        if (Customer == null) return;
        if (!Customer.currentStation)
        {
            Debug.LogError("Customer " + Customer.name + "has no station");
            return;
        }

        if (Customer.currentStation.IsOccupied() &&
            Customer.IsAskingForStation())
            Customer.OnPointerExit();
        else
            Customer.currentStation.OnPointerExit();
    }

    public void CheckTextRequest()
    {
        // Offices and bars keep the plain sprite.
        if (LevelScheduler.Instance.IsOffice || LevelScheduler.Instance.IsBar) return;

        // The second-line queue occupant gets its floor after a delay, even when its station
        // parameters have no text request.
        if (Customer == LiftStation.Instance.SecondLineQueueStation.occupant)
        {
            PerformShitOnSecondCustomerInQueue();
            return;
        }

        if (!stationsParams.textRequest) return;

        // Text-request stations hide the sprite. The lift waiting occupant shows its floor number,
        // and other customers show the thinking dots.
        stationImage.gameObject.SetActive(false);
        
        if (Customer == LiftStation.Instance.LiftWaitingStation.occupant)
        {
            textRequest.gameObject.SetActive(true);
            // A FloorRequest of 0 means none yet, so each customer keeps the first floor generated
            // for it.
            Customer.Parameters.FloorRequest = Customer.Parameters.FloorRequest == 0 ? 
                LiftStation.Instance.GenerateRandomFloorRequest() : Customer.Parameters.FloorRequest;
            textRequest.text = Customer.Parameters.FloorRequest.ToString();
        }
        else
        {
            StartAnimation(true);
        }
    }
    /// <summary>
    /// Shows thinking dots, then replaces them with a newly generated floor when the delayed
    /// callback scheduled on LiftStation fires; this overwrites any floor the customer already had.
    /// </summary>
    void PerformShitOnSecondCustomerInQueue()
    {
        StartAnimation(true);

        CustomInvoke.Invoke(
            LiftStation.Instance, () =>
                {
                    // A destroyed Unity object compares as false, so the callback stops if the
                    // balloon is gone before it fires.
                    if (!this) return;

                    thinkingDotAnimation.SetActive(false);
                    textRequest.gameObject.SetActive(true);
                    Customer.Parameters.FloorRequest = LiftStation.Instance.GenerateRandomFloorRequest();
                    textRequest.text = Customer.Parameters.FloorRequest.ToString();
                },
            2500); // 2.5 secs
    }
}
