/*
 * Photo-upload station. When PhotoCorner reports a finished shoot, a notification appears and a
 * gauge and percent label fill over delay, after which the upload button shows. When the hero
 * reaches the station, a second fill runs over uploadDelay with particles. A newly arrived
 * customer sees the button at once unless a fill is running, and freeing the station resets the
 * gauges and reports the customer's score type.
 */
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DesktopPCStation : Station {
    [SerializeField] GameObject pcNotif;
    [SerializeField] GameObject upload;
    [SerializeField] GameObject uploadButton;
    [SerializeField] GameObject outline;
    [SerializeField] Image indicator;
    [SerializeField] Image uploadingFill;
    [SerializeField] TextMeshProUGUI progressText;
    [SerializeField] float delay;
    [SerializeField] float uploadDelay;
    [SerializeField] Transform particlesPoint, particlesPoint2;

    private Customer currentCustomer;
    /// <summary>
    /// True while FillImage's tweens run; it stops OnNextPeopleUpload from showing the upload
    /// button before the gauge is full.
    /// </summary>
    bool filling;

    protected override void OnEnable() {
        using (GameEventSystem.Context(this)) {
            var events = GameEventSystem.Events;
            events.heroArrivedAtDestination.AddListener(OnHeroArrivedAtDestination);
            events.photoShootCompleted.AddListener(OnPhotoCompleted);

            events.OnCustomerRageQuit.AddListener(OnRageQuit);
        }

        // The station is not clickable until a photo is completed or a customer arrives.
        pointable.enabled = false;
        base.OnEnable();
    }

    public override void CustomerHasArrived(Customer customer) {
        base.CustomerHasArrived(customer);
        currentCustomer = customer;
        OnNextPeopleUpload();
    }

    void OnRageQuit(Customer customer) {
        if (customer == currentCustomer) {
            upload.SetActive(false);
            uploadButton.SetActive(false);
            outline.SetActive(false);
            uploadingFill.fillAmount = 0;
            indicator.fillAmount = 0;
            currentCustomer = null;
        }
    }

    void OnPhotoCompleted() {
        pcNotif.SetActive(true);
        FillImage();
    }

    public override void FreeStation() {
        base.FreeStation();
        upload.SetActive(false);
        uploadingFill.fillAmount = 0;
        indicator.fillAmount = 0;
        progressText.text = "0%";

        // After a rage quit currentCustomer has already been cleared to null, so there is no score to report.
        if (currentCustomer != null) {
            currentCustomer.Parameters.SmcType = CustomerParameters.CharacterSmcType.B ;
            GameEventSystem.Events.OnCustomerSmcScore.Invoke(currentCustomer);
        }

        currentCustomer = null;
    }

    /// <summary>
    /// Two tweens share the same duration. One writes the label, truncating 0.456 to "45%"; the
    /// other fills the indicator and runs the completion step.
    /// </summary>
    void FillImage() {

        filling = true;
        LeanTween.value(gameObject, (float value) => {
            progressText.text = ((int)(value * 100)) + "%";
        }, 0, 1, delay);

        LeanTween.value(indicator.gameObject, (float value) => {
            indicator.fillAmount = value;
        }, 0, 1, delay).setOnComplete(() => {
            uploadButton.SetActive(true);
            outline.SetActive(true);
            pcNotif.SetActive(false);

            filling = false;
        });

        pointable.enabled = true;
    }

    void OnHeroArrivedAtDestination(ICharacterDestination destination) {
        // Any destination that is not a GameButton becomes null here and never matches this
        // station.
        var button = destination as GameButton;

        if (button == this) {
            OnHeroStartWork();
        }
    }

    /// <summary>
    /// Runs when the hero arrives here; the button and outline stay hidden while the upload gauge
    /// fills.
    /// </summary>
    public void OnHeroStartWork() {
        uploadButton.SetActive(false);
        outline.SetActive(false);
        upload.SetActive(true);

        LeanTween.value(uploadingFill.gameObject, (float value) => {
            uploadingFill.fillAmount = value;
        }, 0, 1, uploadDelay);
        CustomInvoke.InvokeRepeating(this, Particles, null, 0.15f, 1f);
    }

    void Particles() {
        Singleton<VFXManager>.Instance.PhotoParticles(particlesPoint2.position, particlesPoint.position);
    }

    void OnNextPeopleUpload() {
        if (!filling) {
            uploadButton.SetActive(true);
            outline.SetActive(true);
            pcNotif.SetActive(false);
        }
        pointable.enabled = true;
    }
}
