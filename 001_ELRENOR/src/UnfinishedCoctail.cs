/*
 * Drives one cocktail in a bar slot from mixing to ready to spoiled, using timers scheduled in
 * Awake. It shows a preparation clock, shaker objects and two sprite renderers that cross-fade
 * between state sprites. A single click on a ready cocktail fires the creation and click events,
 * stops the spoil timer and starts its fill animation; clicks while it is still mixing only signal
 * a mistake. A second click within 0.4 seconds discards it, and both discarding and finished work
 * free its slot through CoctailController.RemoveCoctail. Clearing the slot's HaveGlass on destroy
 * returns the slot to the empty state.
 */
using ELRENOR;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using System.Linq;

public class UnfinishedCoctail : ProductButton
{
    [Serializable]
    public class UnfinishedCoctailData
    {
        public enum State
        {
            Mixing,
            Ready,
            Spoiled,
        }

        public State CoctailState;
        public Sprite SpriteForState;
    }

    [Serializable]
    public class DecoVisualizationData
    {
        public DecorGameButton.DecoButtonType TypeOfDeco;
        public GameObject GameObjectToEnable;
    }

    [HideInInspector]
    public CoctailController.CoctailSlot Slot;

    [HideInInspector]
    public UnfinishedCoctailData.State CurrentState;

    [SerializeField]
    private int cookingTime;

    [SerializeField]
    private int readyTime;

    [SerializeField]
    private int spoiledTime;

    [SerializeField]
    private Transform canvas;

    [SerializeField]
    private TimerPreparaition mixingClockPrefab;

    //for anim
    [SerializeField]
    private SpriteRenderer spriteRenderer;

    [SerializeField]
    private SpriteRenderer spriteRendererFront;

    [SerializeField]
    private UnfinishedCoctailData[] unfinishedCoctailsData; 

    [SerializeField]
    private GameObject mixingShaker;

    [SerializeField]
    private GameObject fillingShaker;

    [SerializeField]
    private GameObject closeMark;

    [SerializeField]
    private GameObject removingMark;

    [SerializeField]
    private Sprite fillStage1;

    [SerializeField]
    private Sprite fillStage2;

    [SerializeField]
    private int animStageDuration = 0;

    [SerializeField]
    private CoctailController.CoctailType cocktailType;

    [SerializeField]
    private DecoVisualizationData[] decoVisualization;

    private bool rdyToDestroy = false;
    private bool clicked = false;
    private bool animated = false;

    /// <summary>
    /// Handle of the scheduled spoil call, kept so that a click on a ready cocktail can cancel
    /// spoiling.
    /// </summary>
    Coroutine spoiledRoutine;
    /// <summary>
    /// True while mixing; ToReadyState clears it so that clicks are accepted.
    /// </summary>
    bool blocked = true;

    float lastClick = 0;
    private TimerPreparaition workClock;
    bool pressed;
    float interval = 0.4f;

    void Awake()
    {
        this.blocked = true;
        this.CurrentState = UnfinishedCoctailData.State.Mixing;
        // Both durations are scaled by the controller's static multipliers before use; spoiledTime
        // is not scaled.
        cookingTime = (int)(cookingTime * CoctailController.BarCocktailPreparationTimeMult);
        readyTime = (int)(readyTime * CoctailController.BarCocktailDecayTimeMult);
        workClock = Instantiate(mixingClockPrefab, canvas);
        workClock.StartTime = LevelScheduler.levelTime;
        workClock.CookingDuration = cookingTime;
        workClock.ReadyDuration = readyTime;
        workClock.DecayDuration = spoiledTime;

        // Ready fires after cookingTime, and spoiling after the sum of all three durations. With
        // 2000, 5000 and 1000, ready comes at 2000 and spoiling at 8000, in CustomInvoke's time
        // units.
        spoiledRoutine = CustomInvoke.Invoke(this, ToSpoiledState, this.cookingTime + this.spoiledTime + this.readyTime);
        CustomInvoke.Invoke(this, ToReadyState, this.cookingTime);

        pointable.enabled = true;

        // Single-color glasses skip the mixing sound and start filling at once; the other types
        // play the mixing sound.
        if (CheckSingleColor())
        {
            LeanTween.alpha(this.fillingShaker, 1, 0.2f);
            Animate();
        }
        else
        {
            SFXSingletonPlayer.StaticPlay(GameParameters.Instance.BarMixCocktailsSFX, GameParameters.Instance.stationAMG);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // The handler makes the cocktail clickable again whenever a product is destroyed in the
        // inventory.
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.productDestroyedInInventory.AddListener(OnInventoryProductRemoving);
        }
    }

    private void ToReadyState()
    {
        this.fillingShaker.SetActive(false);
        this.CurrentState = UnfinishedCoctailData.State.Ready;
        this.blocked = false;

        StartAnim();

        // A click registered earlier sends the hero to the cocktail now that it is ready, and the
        // clock is removed.
        if (this.clicked)
        {
            Hero.Instance.EnqueueStateParam(new MoveToParam(this));
			if(workClock != null){
				Destroy (workClock.gameObject);
			}
        }
    }

    private void ToSpoiledState()
    {
        if(workClock != null)
        {
            Destroy(workClock.gameObject);
        }

        this.CurrentState = UnfinishedCoctailData.State.Spoiled;
        this.fillingShaker.SetActive(true);
        this.mixingShaker.SetActive(false);
        // The FirstOrDefault result is used directly, so unfinishedCoctailsData needs an entry for
        // Spoiled.
        this.SetSpriteCrossFaded(this.unfinishedCoctailsData.FirstOrDefault(x => x.CoctailState == this.CurrentState).SpriteForState);
        this.materialControler.UpdateData();
        // The filling shaker is shown briefly and hidden again after 1000 units.
        CustomInvoke.Invoke(this, () => fillingShaker.SetActive(false), 1000);
    }

    protected override void OnWorkFinished(GameButton theItemButton)
    {
        // Finished work on other buttons is ignored; only this cocktail's own work frees its slot.
        if (theItemButton != this)
            return;

        Singleton<CoctailController>.Instance.RemoveCoctail(this.Slot);
        base.OnWorkFinished(this);
    }

    public override void OnClicked()
    {
        // A second click within 0.4 of the previous one discards the cocktail after
        // CoctailsDestroyDelay, e.g. clicks at 10.0 and 10.3. lastClick resets to 0, so a third
        // click starts a new pair.
        if(this.lastClick + this.interval > Time.time)
        {
            this.lastClick = 0;
            this.removingMark.SetActive(true);
            Hero.Instance.RemoveGreenMark(this);
            ELRENOR.SFXSingletonPlayer.StaticPlay(ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.BarDiscardGlassSFX, ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
            CustomInvoke.Invoke(this, () => Singleton<CoctailController>.Instance.RemoveCoctail(this.Slot), Singleton<CoctailController>.Instance.CoctailsDestroyDelay);
        }
        else
        {
            this.lastClick = Time.time;

            // While the cocktail is mixing, a click is rejected with a blink, a fake mistake and a
            // sound.
            if (blocked)
            {
                ErrorBlink();
                Hero.Instance.FakeMistake();
                ELRENOR.SFXSingletonPlayer.StaticPlay(ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.BarClickPreparedCocktailSFX, ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
                return;
            }

            // Repeat clicks are ignored until OnInventoryProductRemoving resets the flag.
            if (this.clicked)
            {
                return;
            }

            this.clicked = true;
            this.OnClickedSFX();

            Hero.Instance.Inventory.CancelAllReservations();

            switch (this.CurrentState)
            {
                case UnfinishedCoctailData.State.Mixing:
                    break;

                case UnfinishedCoctailData.State.Ready:
                    GameEventSystem.Events.cocktailCreated.Invoke(cocktailType);
                    GameEventSystem.Events.cocktailCreatedAchievement.Invoke();
                    GameEventSystem.Events.productClicked.Invoke(this);
					if(workClock != null){
						Destroy (workClock.gameObject);
					}
                    break;

                // A spoiled cocktail is removed after the delay. It returns before the spoil timer
                // is stopped and before the animation starts.
                case UnfinishedCoctailData.State.Spoiled:
                    this.closeMark.SetActive(true);
                    CustomInvoke.Invoke(this, () => Singleton<CoctailController>.Instance.RemoveCoctail(this.Slot), Singleton<CoctailController>.Instance.CoctailsDestroyDelay);
                    return;
            }

            // Stopping the scheduled spoil call keeps a picked cocktail from spoiling.
            this.StopCoroutine(this.spoiledRoutine);

            this.StartAnim();

            this.BlockedGreenMark = true;
        }
    }

    public void SetSprite(Sprite sprite, DecorGameButton.DecoButtonType type)
    {
        // Decorations are ignored on a spoiled cocktail or when no renderer is assigned.
        if (this.CurrentState == UnfinishedCoctailData.State.Spoiled || this.spriteRenderer == null)
        {
            return;
        }

        this.spriteRenderer.sprite = sprite;
        // First throws if no entry matches, so decoVisualization needs an entry for every
        // decoration type passed in.
        DecoVisualizationData decoData = this.decoVisualization.First(x => x.TypeOfDeco == type);
        decoData.GameObjectToEnable.SetActive(true);
    }

    void OnInventoryProductRemoving(Inventory.Slot dummy)
    {
        if (this.clicked)
        {
            this.clicked = false;
        }
        pointable.enabled = true;
    }

    /// <summary>
    /// With animStageDuration 300, the two fill sprites fade in at 300 and at 600.
    /// </summary>
    private void Animate()
    {
        CustomInvoke.Invoke(this, () => SetSpriteCrossFaded(this.fillStage1), this.animStageDuration);
        CustomInvoke.Invoke(this, () => SetSpriteCrossFaded(this.fillStage2), this.animStageDuration * 2);
    }

    private void SetSpriteCrossFaded(Sprite sprite)
    {
        // Whichever renderer is current (the back one if active, otherwise the front one) fades
        // out while the other takes the new sprite and fades in. The two renderers therefore
        // alternate on each call.
        SpriteRenderer sr1 = this.spriteRenderer.gameObject.activeSelf ? this.spriteRenderer : this.spriteRendererFront;
        SpriteRenderer sr2 = sr1 == this.spriteRenderer ? this.spriteRendererFront : this.spriteRenderer;

        sr2.sprite = sprite;

        StartCoroutine(this.SpriteCrossFadeCoroutine(sr1, sr2, 0.3f));
    }

    IEnumerator SpriteCrossFadeCoroutine(SpriteRenderer sr1, SpriteRenderer sr2, float time = 1f)
    {
        sr2.gameObject.SetActive(true);
        Color color1 = sr1.color;
        Color color2 = sr2.color;

        float alpha = 0;
        float alphaSmooth = 0;
        // Alpha rises by deltaTime divided by time each frame. With 0.3 that is about 3.33 per
        // second, so the fade ends after about 0.3 seconds, and SmoothStep eases its start and
        // end.
        float speed = 1 / time;

        while (alpha < 1)
        {
            alpha += speed * Time.deltaTime;
            alphaSmooth = Mathf.SmoothStep(0, 1, alpha);

            color1.a = 1 - alphaSmooth;
            color2.a = alphaSmooth;

            sr1.color = color1;
            sr2.color = color2;

            yield return null;
        }

        // The final values are forced because the last step can overshoot 1. Deactivating sr1
        // makes sr2 the renderer picked as current on the next call.
        color1.a = 0f;
        color2.a = 1f;

        sr1.color = color1;
        sr2.color = color2;

        sr1.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        // Once RemoveCoctail has cleared Coctail and Available is false, clearing HaveGlass leaves
        // the slot empty for GetSlotForGlass.
        this.Slot.HaveGlass = false;
    }

    private void StartAnim()
    {
        // Runs only once per cocktail, whether it is started by the ready timer or by a click.
        if (this.animated)
        {
            return;
        }

        this.spriteRenderer.gameObject.SetActive(true);

        // Only GreenLime and RedIce get the fill animation here; single-color glasses already
        // start it in Awake.
        if (this.cocktailType == CoctailController.CoctailType.GreenLime || this.cocktailType == CoctailController.CoctailType.RedIce)
        {
            this.fillingShaker.SetActive(true);
            this.Animate();
        }

        this.mixingShaker.SetActive(false);
        this.animated = true;
    }

    private bool CheckSingleColor()
    {
        return this.cocktailType == CoctailController.CoctailType.SingleColorGlass1 || this.cocktailType == CoctailController.CoctailType.SingleColorGlass2;
    }
}
