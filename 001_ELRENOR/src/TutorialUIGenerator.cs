/*
 * Builds a look-alike copy of the game HUD for the intro tutorial when a level becomes ready, and
 * shows or hides it through the CanvasGroup alpha. Generate runs only when the scene's
 * CinematicsHolder has introTutorial set. It instantiates the bar, meter and currency counter
 * under this object and strips or disables their behaviour components. It then fills the tray with
 * empty slots. The alpha goes to 1 on tutorialStarted and back to 0 at startOfShift.
 */
using ELRENOR;
using UnityEngine;

public class TutorialUIGenerator : MonoBehaviour
{
    [SerializeField] private bool isBar;
    [SerializeField] private GameObject barHudBarPrefab;
    [SerializeField] private GameObject smcMeterPrefab;
    [SerializeField] private GameObject currencyCounterPrefab;

    private CanvasGroup canvasGroup;
    private void Awake()
    {
        // The event lambdas need this cached CanvasGroup, so the same GameObject must carry one.
        canvasGroup = GetComponent<CanvasGroup>();
    }
    void OnEnable()
    {
        // Each listener is registered with this as owner, so the single UnregisterFromAllEvents
        // call in OnDestroy removes all three.
        GameEventSystem.Events.levelReady.AddListener(Generate, this);
        GameEventSystem.Events.tutorialStarted.AddListener(() =>
        {
            canvasGroup.alpha = 1;
        }, this);
        GameEventSystem.Events.startOfShift.AddListener((LevelComposition b) =>
        {
            canvasGroup.alpha = 0;
        }, this);
    }
    void OnDestroy()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }
    private void Generate(LevelComposition lc)
    {
        CinematicsHolder cinematicsHolder = FindObjectOfType<CinematicsHolder>();
        Debug.Log(cinematicsHolder.introTutorial);

        if (!cinematicsHolder.introTutorial)
        {
            return;
        }

        GameObject bar = null;
        if (isBar)
        {
            bar = Instantiate(barHudBarPrefab, transform).gameObject;
        }
        else
        {
            // The bar prefab is chosen by aspect ratio: a 1920x1080 screen passes 1.777… to
            // NearestRatio.
            bar = Instantiate(ApplicationParameters.Instance.NearestRatio((float)Screen.width / Screen.height).barPrefab, transform).gameObject;
        }
        bar.name = "Panel";
        // DestroyImmediate removes these components at once rather than at frame end, so later
        // steps in this method already see the object without them.
        DestroyImmediate(bar.GetComponent<GameBarUI>());
        DestroyImmediate(bar.GetComponent<Animator>());

        GameObject smcMeterObj = Instantiate(smcMeterPrefab, transform);
        smcMeterObj.GetComponent<SMCMeter>().enabled = false;

        GameObject curCounter = Instantiate(currencyCounterPrefab, transform);
        DestroyImmediate(curCounter.GetComponent<CurrencyCounter>());

        // The tray's slot parent and slot prefab are read before the Tray component is destroyed.
        Tray tray = bar.GetComponentInChildren<Tray>();
        RectTransform SlotsParent = tray.SlotsParent;
        GameObject SlotPrefab = tray.SlotPrefab;
        DestroyImmediate(tray);

        // An OverrideTraySize of 0 means no override: with traySize 6 this gives 6 slots, while an
        // override of 4 gives 4.
        int traySlots = ScriptableObjectSingleton<GameParameters>.Instance.OverrideTraySize == 0 ? lc.balancing.traySize : ScriptableObjectSingleton<GameParameters>.Instance.OverrideTraySize;
        for (int i = 0; i < traySlots; i++)
        {
            Instantiate(SlotPrefab, SlotsParent).GetComponent<RectTransform>();
        }
    }
}
