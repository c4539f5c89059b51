/*
 * Draws a row of heart icons above a customer and keeps it in step with a CustomerMood. Init
 * creates a mood canvas at the anchor, fades it in, adds an optional glow object and calls
 * InitForCurrentMood. That method subscribes to checkout and mood events and builds one HeartUI
 * per max heart. Each frame, Update follows the anchor and, unless the mood is Golden, fills the
 * hearts from a cached full-heart count, laying them out again when the selected heart changes.
 * Checkout events hide hearts left to right, and the position helpers say where a flying heart
 * should travel.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

public class CustomerMoodUI : ELRENORMono
{
    public Canvas parentCanvas;


    [NotNull("Missing object reference for property.")]
    [SerializeField]
    protected CustomerMood customerMood = null;

    [NotNull("Missing object reference for property.")]
    [SerializeField]
    public Transform moodUIAnchor = null;

    protected List<HeartUI> hearts;
    public Transform heartUIPrefab;
    public Transform glowVFXPrefab;
    public Sprite moodIncreaseGlowSprite;
    public Sprite moodDecreaseGlowSprite;
    public AnimationCurve spacingForHearts;

    public CanvasGroup canvasGroup;
    public Vector3 AnchorOffset;

    GameObject glowObject;
    Coroutine glowCoroutine;

    /// <summary>
    /// Number of hearts already hidden by checkout pops, which is also the index of the next one to
    /// hide.
    /// </summary>
    private int checkedoutHearts = 0;
    /// <summary>
    /// Cached count that FillHearts draws from. It is refreshed on mood decreases and in
    /// OnHeartArrivedOnMoodUI, so a gain shows only once that method is called.
    /// </summary>
    private int currentNbFullHearts = 0;

    public override IEnumerator Init()
    {
        hearts = new List<HeartUI>();

        parentCanvas = PlaneProjHelper.AddMoodCanvas(new Vector3(moodUIAnchor.position.x, moodUIAnchor.position.y, 0f));
        // Pushes the canvas 0.1 along z; Update keeps this z while following the anchor.
        parentCanvas.transform.position += new Vector3(0, 0, 0.1f);
        parentCanvas.name = customerMood.name + " Mood Canvas";

        // Stays disabled until EnableParentCanvas turns it on at the end of the frame, after the
        // hearts are built.
        parentCanvas.enabled = false;

        canvasGroup = parentCanvas.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0f;
        // Waits 1 second, then fades from 0 to 1 over 0.5 seconds.
        StartCoroutine(SetAlpha(0f, 1f, 1f, 0.5f));

        if (glowVFXPrefab)
        {
            Transform go = Instantiate(glowVFXPrefab);
            go.SetParent(parentCanvas.transform, false);
            glowObject = go.gameObject;
        }
        // Runs after the canvas and glow exist, since the hearts are parented to the canvas.
        InitForCurrentMood();

        return base.Init();
    }

    void OnDisable()
    {
        // Destroying the canvas afterwards also removes its children, such as the glow object.
        Reset();
        foreach (HeartUI h in hearts)
        {
            if (h)
            {
                Destroy(h.gameObject);
            }
        }
        hearts.Clear();
        if (parentCanvas)
        {
            Destroy(parentCanvas.gameObject);
        }
    }

    /// <summary>
    /// Undoes InitForCurrentMood but keeps the canvas, so InitForCurrentMood can rebuild the hearts
    /// and subscribe again.
    /// </summary>
    public void Reset()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
        RemoveAllHearts();
    }

    public void InitForCurrentMood()
    {
        GameEventSystem.Events.customerCheckout.AddListener(OnCustomerCheckout, false);

        GameEventSystem.Events.customerHeartCheckedout.AddListener(OnCustomerHeartPoppedToScore, this);

        GameEventSystem.Events.moodDecreased.AddListener(OnMoodDecreased, this);

        GameEventSystem.Events.tutorialCheckoutHeartPop.AddListener(OnTutorialHeartPoppedToScore, this);

        // One HeartUI per max heart, each told its index and the total.
        int totalHearts = customerMood.GetMaxHearts();
        for (int i = 0; i < totalHearts; i++)
        {
            var heart = Instantiate(heartUIPrefab).GetComponent<HeartUI>();
            heart.transform.SetParent(parentCanvas.transform, false);
            heart.SetIndex(i, customerMood.GetMaxHearts());
            heart.ChangeTransformParent();

            hearts.Add(heart);
        }

        // Fill, layout and sorting run in this order because layout and sorting depend on which
        // heart FillHearts selects.
        currentNbFullHearts = customerMood.GetNumberOfFullHearts();
        FillHearts();
        UpdatePositions();
        UpdateSortingOrder();
        StartCoroutine(EnableParentCanvas());
    }

    public IEnumerator SetAlpha(float from, float to, float delay, float fadeTime)
    {
        yield return new WaitForSeconds(delay);

        System.Action<float> listener = (f) =>
        {
            if (this.canvasGroup != null)
            {
                this.canvasGroup.alpha = f;
            }
        };

        LeanTween.value(gameObject, listener, from, to, fadeTime);
    }

    IEnumerator EnableParentCanvas()
    {
        yield return new WaitForEndOfFrame();
        parentCanvas.enabled = true;
    }

    /// <summary>
    /// Also unregisters this component from all events, returns the cached count to 0 and hides the
    /// glow.
    /// </summary>
    public void RemoveAllHearts()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
        foreach (HeartUI h in hearts)
        {
            if (!h)
            {
                continue;
            }

            h.DestroyAttachedSprites();
            if (h.gameObject)
            {
                Destroy(h.gameObject);
            }
        }
        hearts.Clear();
        currentNbFullHearts = 0;
        if (glowObject)
        {
            glowObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called when a flying heart reaches the UI: it takes the new full count, glows on the next
    /// heart and, if the mood went Golden, switches every heart to the golden look.
    /// </summary>
    public void OnHeartArrivedOnMoodUI()
    {
        currentNbFullHearts = customerMood.GetNumberOfFullHearts();
        ShowGlowOnCurrentHeart(customerMood.GetCustomer(), moodIncreaseGlowSprite);

        if (customerMood.IsGolden())
        {
            SetHeartsToGolden();
        }
    }

    private void OnMoodDecreased(Customer customer)
    {
        if (customer != customerMood.GetCustomer())
        {
            return;
        }

        currentNbFullHearts = customerMood.GetNumberOfFullHearts();
        ShowGlowOnCurrentHeart(customer, moodDecreaseGlowSprite);
    }

    void ShowGlowOnCurrentHeart(Customer customer, Sprite glowSprite)
    {
        if (customer != customerMood.GetCustomer())
        {
            return;
        }
        if (glowObject == null)
        {
            return;
        }
        if (hearts == null || hearts.Count == 0)
        {
            return;
        }

        if (glowSprite)
        {
            glowObject.GetComponent<UnityEngine.UI.Image>().sprite = glowSprite;
        }
        // Stops only a running glow coroutine, so a glow restarts cleanly.
        if (glowCoroutine != null)
        {
            StopCoroutine(glowCoroutine);
        }
        glowCoroutine = StartCoroutine(ShowAndHideGlowOnNextHeart());
    }

    /// <summary>
    /// Waits to the end of the frame, places the glow on the heart after the full ones, fires Close
    /// after 1 second and hides the glow a second later. Example: 2 full hearts of 5 use index 2; 5
    /// full hearts clamp to index 4.
    /// </summary>
    IEnumerator ShowAndHideGlowOnNextHeart()
    {
        yield return new WaitForEndOfFrame();
        glowObject.SetActive(true);
        int index = Mathf.Clamp(customerMood.GetNumberOfFullHearts(), 0, hearts.Count - 1);
        if (index != -1)
        {
            // The rect centre is scaled by the heart's x scale so the glow sits on the centre of a
            // scaled heart.
            var cen = hearts[index].GetComponent<RectTransform>().rect.center * hearts[index].transform.localScale.x;
            var rectCenter = (Vector3)cen;
            glowObject.transform.localPosition = hearts[index].transform.localPosition + rectCenter;
            yield return new WaitForSeconds(1f);
            glowObject.GetComponent<Animator>().SetTrigger("Close");
            yield return new WaitForSeconds(1f);
            glowObject.SetActive(false);
        }
    }


    void Update()
    {
        if (!parentCanvas)
        {
            return;
        }
        // Follows the anchor in x and y plus AnchorOffset while keeping the canvas z.
        parentCanvas.transform.position = new Vector3(moodUIAnchor.position.x, moodUIAnchor.position.y, parentCanvas.transform.position.z) + AnchorOffset;

        bool changes = false;
        // Golden hearts are set once by SetHeartsToGolden and are no longer refilled here.
        if (!customerMood.IsGolden())
        {
            changes = FillHearts();
        }

        if (changes)
        {
            UpdatePositions();
            UpdateSortingOrder();
        }
    }

    private void OnCustomerCheckout(Customer arg0)
    {
        if (arg0 == customerMood.GetCustomer())
        {
            FadeEmptyHearts();
            if (arg0.mood.currentState == CustomerMood.State.Golden)
            {
                GameEventSystem.Events.checkedOutGoldenMoodCustomer.Invoke();
            }
        }
    }

    /// <summary>
    /// Example: 3 filled of 5 fades indexes 3 and 4 over 0.5 seconds.
    /// </summary>
    public void FadeEmptyHearts()
    {
        for (int i = customerMood.GetnumberOfFilledHearts(); i < customerMood.GetMaxHearts(); i++)
        {
            hearts[i].FadeOut(0.5f);
        }
    }

    /// <summary>
    /// Total width counts n-1 plain hearts and one heart at selectedHeartScale, times the spacing
    /// the curve gives for this count. The row starts at minus half that width, and each heart
    /// steps half its scaled width before and after placement, so its anchored position is its
    /// centre. Example: 3 hearts 100 wide, selected scale 1.5, spacing 1 give total 350 and start
    /// -175, and an unscaled first heart lands at -125.
    /// </summary>
    private void UpdatePositions()
    {
        if (hearts.Count == 0)
        {
            return;
        }

        // Center all hearts
        float spacing = spacingForHearts.Evaluate(hearts.Count);
        float totalWidth = 0f;
        float sizeWidth = hearts[0].GetSizeRect().width;
        totalWidth = ((hearts.Count - 1) * sizeWidth + sizeWidth * hearts[0].selectedHeartScale) * spacing;
        Vector3 _hPos = Vector3.right * (totalWidth / -2);
        for (int i = 0; i < hearts.Count; i++)
        {
            Vector3 increment = Vector3.right * hearts[i].GetSizeRect().size.x * spacing * hearts[i].transform.localScale.x / 2;
            _hPos += increment;
            hearts[i].GetComponent<RectTransform>().anchoredPosition = _hPos;
            _hPos += increment;
        }
    }

    /// <summary>
    /// Three passes in this order: unselected hearts go to the bottom, then their backgrounds below
    /// them, then the selected heart to the top.
    /// </summary>
    private void UpdateSortingOrder()
    {
        for (int i = 0; i < hearts.Count; i++)
        {
            hearts[i].MoveHeartAtBottomIfUnselected();
        }
        for (int i = 0; i < hearts.Count; i++)
        {
            hearts[i].MoveBGAtBottomIfUnselected();
        }
        for (int i = 0; i < hearts.Count; i++)
        {
            hearts[i].MoveHeartAtTopIfSelected();
        }
    }

    // Has selection changed?
    protected bool FillHearts()
    {
        // Hearts below the cached count are full and those above are empty; the heart at the count
        // is the current one.
        bool result = false;
        for (int i = 0; i < customerMood.GetMaxHearts(); i++)
        {
            if (i < currentNbFullHearts)
            {
                hearts[i].Fill(1f);
            }
            else if (i == currentNbFullHearts)
            {
                if (customerMood.GetState() == CustomerMood.State.MoodDropping)
                {
                    // While MoodDropping, the current heart drains over the drain duration minus
                    // heartBlinkTimeDuration and blinks for the rest. Example: duration 5000 and
                    // blink 1000 show 0.5 at 2000 elapsed, and it blinks from 4000 to 5000.
                    if (customerMood.GetElapsedTime() < customerMood.GetMoodDroppingDuration() - ScriptableObjectSingleton<GameParameters>.Instance.heartBlinkTimeDuration)
                    {
                        hearts[i].Fill(1f - customerMood.GetElapsedTime() / (customerMood.GetMoodDroppingDuration() - ScriptableObjectSingleton<GameParameters>.Instance.heartBlinkTimeDuration));
                    }
                    else if (customerMood.GetElapsedTime() < customerMood.GetMoodDroppingDuration())
                    {
                        hearts[i].StartBlinking();
                    }
                }
                else if (customerMood.GetState() == CustomerMood.State.Dead)
                {
                    hearts[i].Fill(0f);
                }
                else
                {
                    // Any other state shows the current heart full.
                    hearts[i].Fill(1f);
                }
            }
            else
            {
                hearts[i].Fill(0f);
            }
            // The current heart is the selected one; a true result tells Update to lay out and
            // sort again.
            result = result || hearts[i].SetSelected(i == currentNbFullHearts);
        }
        return result;
    }

    /// <summary>
    /// Shows only the hearts from checkedoutHearts onward.
    /// </summary>
    protected void SetCheckoutHeartsVisibility()
    {
        for (int i = 0; i < customerMood.GetMaxHearts(); i++)
        {
            hearts[i].SetVisible(i >= checkedoutHearts);
        }
    }

    private void OnCustomerHeartPoppedToScore(Customer customer)
    {
        if (customer != customerMood.GetCustomer())
        {
            return;
        }

        if (customer.mood.currentState == CustomerMood.State.Golden)
        {
            GameEventSystem.Events.checkedOutGoldenMood.Invoke();
        }

        // Each pop hides the next heart from the left; clamping keeps the index in range once more
        // pops arrive than there are hearts.
        int index = Mathf.Clamp(checkedoutHearts, 0, hearts.Count - 1);
        hearts[index].SetVisible(false);
        checkedoutHearts++;
    }

    /// <summary>
    /// Same as the customer pop but with no customer check, so every subscribed instance reacts.
    /// </summary>
    private void OnTutorialHeartPoppedToScore()
    {
        int index = Mathf.Clamp(checkedoutHearts, 0, hearts.Count - 1);
        hearts[index].SetVisible(false);
        checkedoutHearts++;
    }

    /// <summary>
    /// Local position of the current heart, whose index is the full-heart count clamped into the
    /// list, multiplied by PlaneProjHelper.CanvasScale.
    /// </summary>
    public Vector3 NextHeartPosition()
    {
        int index = Mathf.Clamp(customerMood.GetNumberOfFullHearts(), 0, hearts.Count - 1);
        return hearts[index].transform.localPosition * PlaneProjHelper.CanvasScale;
    }

    /// <summary>
    /// Position of the last full heart; with none full it falls back to the first heart.
    /// </summary>
    public Vector3 SelectedHeartPosition()
    {
        int index = Mathf.Clamp(customerMood.GetNumberOfFullHearts() - 1, 0, hearts.Count - 1);
        return hearts[index].transform.localPosition * PlaneProjHelper.CanvasScale;
    }

    /// <summary>
    /// Position of the next heart to be hidden at checkout.
    /// </summary>
    public Vector3 FirstHeartPosition()
    {
        int index = Mathf.Clamp(checkedoutHearts, 0, hearts.Count - 1);
        return hearts[index].transform.localPosition * PlaneProjHelper.CanvasScale;
    }

    /// <summary>
    /// Every heart turns golden and only the last one stays selected before the row is laid out and
    /// sorted again.
    /// </summary>
    public void SetHeartsToGolden()
    {
        for (int i = 0; i < customerMood.GetMaxHearts(); i++)
        {
            hearts[i].SetSelected(false);
            hearts[i].SetGolden(true);
        }
        hearts[customerMood.GetMaxHearts() - 1].SetSelected(true);

        UpdatePositions();
        UpdateSortingOrder();
    }
}
