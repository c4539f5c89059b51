/*
 * Drives one level node on the world map, showing it as locked, behind the paywall or unlocked,
 * and playing the reveal of newly earned stars, mouse and diamond markers. Init picks the look
 * from the level's balancing and its saved ScoreSystem result, animates any gap between what was
 * earned and what the map last showed, then saves the result. On a first scoring result it invokes
 * firstResultUnlocking before the delay and firstResultPlayed after the animations. Buttons whose
 * mustBeCompleted points at this one listen for those events, block their input and then run
 * Unlock. Clicks go through MainScreenController's focus feedback, which then opens the level,
 * locked or paywall popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PellaNo;
using ELRENOR;
using TMPro;
using UnityEngine.Events;

public class WorldMapDayButton_UI : ELRENORMono, IMagnifyable
{
	/// <summary>
	/// PlayerData key for the cheat flag. When the stored int is above zero, SetForLockedLevel and
	/// SetForPaywallLevel return without changing anything; UnlockAllLevels writes 1 here.
	/// </summary>
	public static string CheatUnlockKey;
	/// <summary>
	/// Set by RemovePaywall; while true, Init never takes its paywall branch.
	/// </summary>
	public static bool cheatPaywall;

	public TextMeshProUGUI levelNumberText, levelNumberPaywallText, locationNameText, locationNameUnlockedText;

    /// <summary>
    /// When no saved result exists, Init hides the mouse and diamond markers only if this is true.
    /// </summary>
    [SerializeField]
    private bool updateForEmptyLevelResult = true;

	/// <summary>
	/// Assigned through SetBalancing; Init reads it on its first line, so it must be set before
	/// Init runs.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private LevelBalancing balancing;
	/// <summary>
	/// Prerequisite node. Events carry a LevelBalancing, and this node reacts only when it equals
	/// the prerequisite's balancing; Awake subscribes to firstResultPlayed only when this is set.
	/// </summary>
	[SerializeField]
	private WorldMapDayButton_UI mustBeCompleted;
	[SerializeField]
	private bool showShopTutorialOnUnlock;

	[SerializeField]
	private GameObject lockedButton;
	[SerializeField]
	private GameObject unlockedButton;
	[SerializeField]
	private GameObject paywallButton;
	
	[SerializeField]
	private Image backgroundImage;
	[SerializeField]
	private Image lockedImage;
	[SerializeField]
	private Image unplayedImage;
	[SerializeField]
	private Image playedImage;
	[SerializeField]
	private Image locationImage;

	[SerializeField]
	private Image[] hookImages;
	[SerializeField]
	private Image holeImage;

	[SerializeField]
	private Animator unlockAnimator;
	[SerializeField]
	private CanvasGroup canvasGroup;

	[SerializeField]
	private GameObject[] stars;
	[SerializeField]
	private GameObject rewardsParent;

	[SerializeField]
	private GameObject mouseHolder;
	[SerializeField]
	private GameObject diamondHolder;
	[SerializeField]
	private GameObject mouseFound;
	[SerializeField]
	private GameObject diamondFound;

	[SerializeField]
	private GameObject smallParticleVFX;
	[SerializeField]
	private GameObject unlockParticleVFX;
	[SerializeField]
	private Transform unlockParticlePosition;

    /// <summary>
    /// Init shows lockedObject and the locked look and stops. Unlock and OnFirstResultUnlocking
    /// ignore events while this is set, and CheatUnlock clears it.
    /// </summary>
    [SerializeField]
    private bool forceLocked;

    [SerializeField]
    private GameObject unlockedObject;
    [SerializeField]
    private GameObject lockedObject;
    [SerializeField]
    private GameObject unplayedObject;

    [SerializeField]
    private Image doorImage;

	/// <summary>
	/// Index of this node's parent among its siblings.
	/// </summary>
	public int Page
	{
		get
		{
			return transform.parent.GetSiblingIndex();
		}
	}

	/// <summary>
	/// When set, Init disables chapter controls on a first scoring result and calls
	/// NextChapter(false) after the animations.
	/// </summary>
	[SerializeField]
	private bool switchPage;

	[SerializeField]
	private int chapter;

	public int Chapter 
	{
		get 
		{
			return chapter;
		}
	}

	[Tooltip("Delay after each star unlock")]
	[SerializeField]
	private float starUnlockDelay;
	[Tooltip("Delay before playing any animation")]
	[SerializeField]
	private float animationDelay = 1f;
	[Tooltip("Delay before unlocking next levels")]
	[SerializeField]
	private float nextLevelsUnlockDelay = 1f;
	[Tooltip("Delay before opening unlocked play menu")]
	[SerializeField]
	private float openPlayMenuDelay = 2f;

	/// <summary>
	/// Held so repeated locked clicks open only one dialog; cleared again in OnLockedDialogAnswer.
	/// </summary>
	private BasePopupDialog lockedDialog;
	private int levelNumber;
	/// <summary>
	/// Created lazily by Unlock and UnlockStars; every spawned particle is destroyed in OnDisable.
	/// </summary>
	private List<GameObject> vfxParticles;

	/// <summary>
	/// Stars already shown. SetForUnlockedLevel sets it, and UnlockStars starts animating from this
	/// index.
	/// </summary>
	private int currentStars;

	/// <summary>
	/// Loaded lazily with ?? in Init and CompletedAndPlayedResult, then passed to the level popup.
	/// </summary>
	private ScoreSystem.LevelResult levelResult;

	private bool shopTutorialOnClick;

	/// <summary>
	/// Subscriptions pass this as owner, so the single UnregisterFromAllEvents call in OnDestroy
	/// removes them all.
	/// </summary>
	private void Awake()
	{
		if (mustBeCompleted)
        {
            GameEventSystem.Events.firstResultPlayed.AddListener(OnFirstResultPlayed, this);
		}

		GameEventSystem.Events.firstResultUnlocking.AddListener(OnFirstResultUnlocking, this);

		GameEventSystem.Events.OnPaywallShowed.AddListener(OnPaywalShowed, this);
	}

	private void OnDestroy()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	private void OnDisable()
	{
		if (vfxParticles != null)
		{
			foreach (GameObject aParticle in vfxParticles)
			{
				Destroy(aParticle);
			}
		}
	}

	/// <summary>
	/// Fired by the prerequisite's Init once its reveal animations end. Chapter controls stay off
	/// here, and Unlock turns them back on when it finishes.
	/// </summary>
	private void OnFirstResultPlayed(LevelBalancing playedBalancing)
	{
        if (mustBeCompleted != null && playedBalancing == mustBeCompleted.balancing)
        {
			if (!MainScreenController.Instance.IsTutorialPlaying())
			{
				MainScreenController.Instance.SetInteractableChaptersControl(false);
			}

			StartCoroutine(Unlock());
        }
	}
	
	/// <summary>
	/// Fired by the prerequisite before its animation delay, so this node cannot be clicked while
	/// the prerequisite is still animating.
	/// </summary>
	private void OnFirstResultUnlocking(LevelBalancing playedBalancing)
	{
		if (forceLocked)
			return;

		if (mustBeCompleted != null && playedBalancing == mustBeCompleted.balancing)
		{
			if (!MainScreenController.Instance.IsTutorialPlaying())
			{
				MainScreenController.Instance.SetInteractableChaptersControl(false);
			}

			canvasGroup.interactable = false;
		}
	}

	/// <summary>
	/// Order matters: forced lock, then paywall, then rewards setup, base.Init, and finally either
	/// the result reveal or the locked check.
	/// </summary>
	public override IEnumerator Init()
	{
		levelNumber = balancing.levelNumber;
		levelNumberText.text = levelNumber.ToString();

        // locked level
        if (forceLocked)
        {
            lockedObject.SetActive(true);
            SetForLockedLevel();
            yield break;
        }
        // paywall level
        if (!IAPManager.IsLevelFree(balancing) && !cheatPaywall)
		{
			// Paywalled levels show the number in their own text and skip everything below,
			// including base.Init.
			levelNumberPaywallText.gameObject.SetActive(true);
			levelNumberPaywallText.text = levelNumberText.text;
			levelNumberText.gameObject.SetActive(false);
			SetForPaywallLevel();
			yield break;
		}

		string locationName = Localization.Localize(balancing.location.shopUpgradeId);
		locationNameText.text = locationName;

		mouseHolder.SetActive(balancing.hasMouse);
		diamondHolder.SetActive(balancing.HasObjective());

		// The rewards row is shown if the level has at least one of the two rewards.
		rewardsParent.SetActive(balancing.hasMouse || balancing.HasObjective());

		yield return base.Init();

		// A saved result exists, so the node is unlocked; the code below reveals the difference
		// between earned and displayed values.
		if (ScoreSystem.HasLevelResult(balancing))
		{
			bool needsSaving = false;

			levelResult = levelResult ?? ScoreSystem.GetLevelResult(balancing);
			// Shows only the stars shown last time; the newly earned ones are animated further
			// down.
			SetForUnlockedLevel(levelResult.starsPreviouslyReached);

			mouseFound.SetActive(levelResult.mouseDisplayedOnMap);
			if (!balancing.isChallenge)
			{
				diamondFound.SetActive(levelResult.objectiveDisplayedOnMap);
			}

			bool unlockNext = false;
			// Example: previously 0, now 2 is the first scoring result, so dependents lock their
			// input at once.
			if ((levelResult.starsPreviouslyReached == 0 && levelResult.starsReached > 0))
			{
				GameEventSystem.Events.firstResultUnlocking.Invoke(balancing);
				if (switchPage && !MainScreenController.Instance.IsTutorialPlaying())
				{
					MainScreenController.Instance.SetInteractableChaptersControl(false);
				}
			}

			yield return new WaitForSeconds(animationDelay);

			// Example: previously 1, now 3 runs UnlockStars(3), which animates indices 1 and 2.
			// unlockNext stays false because a result was already shown.
			if (levelResult.starsPreviouslyReached != levelResult.starsReached)
			{
				unlockNext = (levelResult.starsPreviouslyReached == 0);

				yield return UnlockStars(levelResult.starsReached);
				// Recorded so the next Init does not replay the same stars.
				levelResult.starsPreviouslyReached = levelResult.starsReached;
				needsSaving = true;
			}

			// Skipped for challenge levels. The displayed flag becomes true even if the found flag
			// is false, and the mouseFoundOnLevel event fires only when it is true.
			if (levelResult.mouseFound != levelResult.mouseDisplayedOnMap && !balancing.isChallenge)
			{
				yield return PlayMouseUnlockAnimation();
				levelResult.mouseDisplayedOnMap = true;

				if (levelResult.mouseFound)
				{
					GameEventSystem.Events.mouseFoundOnLevel.Invoke(balancing);
				}

				needsSaving = true;
			}

			// Unlike the mouse check, this one has no challenge guard.
			if (levelResult.objectiveCompleted != levelResult.objectiveDisplayedOnMap)
			{
				yield return PlayDiamondUnlockAnimation();
				levelResult.objectiveDisplayedOnMap = true;
				needsSaving = true;
			}

			// Invoked after all reveals, so dependents start Unlock only once this node's
			// animation is done.
			if (unlockNext)
			{
				if (levelResult.starsReached > 0)
				{
                    GameEventSystem.Events.firstResultPlayed.Invoke(balancing);
				}

				if (switchPage)
				{
                    MainScreenController.Instance.NextChapter(false);
				}
			}

			// One save covers every change made above.
			if (needsSaving)
			{
				ScoreSystem.SaveLevelResult(balancing, levelResult);
			}
		}
		else
		{
            if (updateForEmptyLevelResult)
            {
                mouseFound.SetActive(false);
                diamondFound.SetActive(false);
            }

			// With no result of its own, the node is locked only when the prerequisite has no
			// shown stars; otherwise it keeps its scene state.
			if (mustBeCompleted)
			{
				if (!mustBeCompleted.CompletedAndPlayedResult())
				{
					SetForLockedLevel();
				}
			}

			// The key is "Shop_Tutorial_Showed2" by string concatenation. The click flag is set
			// only on the mouse tutorial level, while that tutorial is unseen and not all upgrades
			// are forced unlocked.
			if (showShopTutorialOnUnlock && !UpgradeInfo.forceUnlockAll && PlayerData.LoadInt("Shop_Tutorial_Showed" + 2, 0) == 0 && balancing == GameParameters.Instance.MouseTutorLevel)
			{
				shopTutorialOnClick = true;
			}
		}
	}

	/// <summary>
	/// Checks starsPreviouslyReached, meaning stars already shown on the map. A prerequisite whose
	/// new result has not been revealed counts as incomplete, so the unlock arrives later through
	/// firstResultPlayed.
	/// </summary>
	private bool CompletedAndPlayedResult()
	{
		if (!ScoreSystem.HasLevelResult(balancing))
			return false;

		levelResult = levelResult ?? ScoreSystem.GetLevelResult(balancing);
		return (levelResult.starsPreviouslyReached > 0);
	}

	/// <summary>
	/// Waits openPlayMenuDelay seconds, then acts as a click unless the level is a challenge.
	/// </summary>
	private IEnumerator AutoOpen()
	{
		yield return new WaitForSeconds(openPlayMenuDelay);
		if (!balancing.isChallenge)
		{
			OnButtonClicked();
		}
	}

	/// <summary>
	/// Run after the prerequisite's first result. Levels still behind the paywall take the paywall
	/// look instead of unlocking.
	/// </summary>
	private IEnumerator Unlock()
	{
		if (forceLocked)
		{
			yield break;
		}

		// A level may still sit behind the paywall after its prerequisite is done, so it switches
		// to the paywall look instead of unlocking, and gives back the chapter controls.
		if (!IAPManager.IsLevelFree(balancing))
		{
			SetForPaywallLevel();
			if (!MainScreenController.Instance.IsTutorialPlaying())
				MainScreenController.Instance.SetInteractableChaptersControl(true);
			yield break;
		}

        // Needed before VfxUnlockAnimation, which adds to this list after its own delay.
        if (vfxParticles == null)
        {
            vfxParticles = new List<GameObject>();
        }

		yield return new WaitForSeconds(nextLevelsUnlockDelay);
		VfxUnlockAnimation();

		paywallButton.SetActive(false);
		PLayUnlockAnimation();

		if (showShopTutorialOnUnlock && !UpgradeInfo.forceUnlockAll)
		{
			Shop.Instance.ShowingMapTutorial = true;
		}

		// Restores the interactivity that OnFirstResultUnlocking turned off.
		canvasGroup.interactable = true;

		yield return new WaitForSeconds(0.5f);

		if (!MainScreenController.Instance.IsTutorialPlaying())
		{
			MainScreenController.Instance.SetInteractableChaptersControl(true);
		}
	}

	/// <summary>
	/// Saves a fresh result, so the next Init takes the saved-result branch with that result.
	/// </summary>
	private void CheatUnlock()
	{
        ScoreSystem.LevelResult aLevelResult = new ScoreSystem.LevelResult();
        forceLocked = false;

        ScoreSystem.SaveLevelResult(balancing, aLevelResult);

		PLayUnlockAnimation();
	}

    /// <summary>
    /// Starts from one shown star, animates up to three, then reveals the diamond and the mouse.
    /// </summary>
    private IEnumerator TestAddStars()
    {
        SetForUnlockedLevel(1);
        mouseFound.SetActive(false);
        diamondFound.SetActive(false);

        yield return new WaitForSeconds(2);

        yield return UnlockStars(3);

        yield return PlayDiamondUnlockAnimation();
        yield return PlayMouseUnlockAnimation();

    }

	public void SetBalancing(LevelBalancing p_balancing)
	{
		balancing = p_balancing;
	}

	public LevelBalancing GetBalancing()
	{
		return balancing;
	}

    /// <summary>
    /// The sibling index plus one is passed as the clicked level. The popup opens later through the
    /// focus feedback callback.
    /// </summary>
    public void OnButtonClicked()
    {
        if (shopTutorialOnClick)
        {
			Shop.Instance.ShowingMapTutorial = true;
		}

        MainScreenController.Instance.OnLevelClick(transform.GetSiblingIndex()+1);
        MainScreenController.Instance.SetLevelNodeFocusFeedback(OpenWorldMapPopup);
	}

	public void OnButtonLockedClicked()
	{
        MainScreenController.Instance.OnLevelClick(transform.GetSiblingIndex() + 1);
        MainScreenController.Instance.SetLevelNodeFocusFeedback(OpenLockedPopup);
	}

	public void OnButtonPaywallClicked()
	{
        MainScreenController.Instance.OnLevelClick(transform.GetSiblingIndex() + 1);
        MainScreenController.Instance.SetLevelNodeFocusFeedback(OpenPaywallPopup);
	}

	/// <summary>
	/// Does nothing during a tutorial, the Snapgram tutor, or while a level popup is already open.
	/// Challenge levels use the challenge popup type.
	/// </summary>
	private void OpenWorldMapPopup()
	{
		if (MainScreenController.Instance.IsTutorialPlaying())
			return;

		WorldMapLevelPopup worldMapLevelPopup = FindObjectOfType<WorldMapLevelPopup>();
		if (worldMapLevelPopup != null)
			return;

		if (MainScreenController.Instance.IsSnapgramTutor)
			return;

		if (balancing.isChallenge)
		{
			worldMapLevelPopup = PopupManager.PopWindow<WorldMapChallengePopup>(PopupManager.popupList.worldMapChallengePopup);
		}
		else
		{
			worldMapLevelPopup = PopupManager.PopWindow<WorldMapLevelPopup>(PopupManager.popupList.worldMapLevelPopup);
		}

		worldMapLevelPopup.InitWithBalancing(balancing, levelResult);
		WorldMap_UI.lastSelectedlevel = balancing;
	}

	private void OpenLockedPopup()
	{
		if (lockedDialog == null)
		{
			lockedDialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup);
			// forceLocked nodes say more levels are coming; other locked nodes tell the player to
			// finish the previous one.
			var message = forceLocked ? "Thanks for checking out the game! More levels coming soon." : "Complete previous episode to unlock this one";
			lockedDialog.Init(OnLockedDialogAnswer, "Episode is locked", message, Localization.Localize("game_ok"));
		}
	}

	private void OpenPaywallPopup()
	{
		IAPManager.ShowPaywall(PaywallCallback);
	}

	/// <summary>
	/// After any paywall display, a node still showing the paywall whose level is now free switches
	/// to the locked look.
	/// </summary>
	private void OnPaywalShowed()
	{
		if (IAPManager.IsLevelFree(balancing) && paywallButton.activeSelf)
		{
			SetForLockedLevel();
		}
	}

	/// <summary>
	/// Ignores the purchase result; broadcasts the event and reloads the world map so every node
	/// runs Init again.
	/// </summary>
	private void PaywallCallback(bool result)
	{
		GameEventSystem.Events.OnPaywallShowed.Invoke();
		LevelsManifest.LoadWorldMap();
	}

	private void OnLockedDialogAnswer(int answerIndex)
	{
        lockedDialog.Close();
		lockedDialog = null;
	}

	/// <summary>
	/// Also hides the paywall button, so a node moves cleanly from the paywall look to the locked
	/// one.
	/// </summary>
	private void SetForLockedLevel()
	{
        int cheatUnlockVal = PlayerData.LoadInt(CheatUnlockKey, 0);
        if (cheatUnlockVal > 0)
            return;

		lockedButton.SetActive(true);
		unlockedButton.SetActive(false);

        if (paywallButton.activeSelf)
            paywallButton.SetActive(false);
    }

    /// <summary>
    /// Hides the reward markers and unlocked button and keeps the canvas interactive, so the
    /// paywall button can be clicked.
    /// </summary>
    private void SetForPaywallLevel()
	{
		int cheatUnlockVal = PlayerData.LoadInt(CheatUnlockKey, 0);
		if (cheatUnlockVal > 0)
			return;

		mouseFound.SetActive(false);
		diamondFound.SetActive(false);
		paywallButton.SetActive(true);
		unlockedButton.SetActive(false);
		canvasGroup.interactable = true;
	}

	private void SetForegroundStateForStarsEarned(int starsEarned)
	{
	}

	/// <summary>
	/// Example: currentStars 0 and newStars 2 hide the unplayed door and spawn a door particle,
	/// then show stars 0 and 1, each with a pulse, a particle and its sound, waiting
	/// starUnlockDelay after each. currentStars is not changed here.
	/// </summary>
	private IEnumerator UnlockStars(int newStars)
	{
		if (vfxParticles == null)
		{
			vfxParticles = new List<GameObject>();
		}

		if (currentStars == 0 && newStars > 0)
		{
			unplayedObject.SetActive(false);
			var particle = Instantiate(unlockParticleVFX);
			particle.transform.SetParent(doorImage.gameObject.transform);
			particle.transform.position = unlockParticlePosition.position;
			particle.transform.localScale = Vector3.one;

			vfxParticles.Add(particle);
		}

		for (int i = currentStars; i < newStars; i++)
		{
			stars[i].SetActive(true);
			stars[i].GetComponent<ScalePulse>().StartPulse();

			GameObject aParticle = Instantiate(smallParticleVFX);
			aParticle.transform.SetParent(stars[i].gameObject.transform);
			aParticle.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			aParticle.transform.localScale = Vector3.one;
			SFXSingletonPlayer.StaticPlay(GetStarUnlockSFX(i), GameParameters.Instance.worldMapAMG);

			vfxParticles.Add(aParticle);

			yield return new WaitForSeconds(starUnlockDelay);
		}

		yield return null;
	}

	/// <summary>
	/// Swaps the name label and switches on exactly the first p_currentStars stars; the unplayed
	/// object is hidden only when at least one star was earned.
	/// </summary>
	private void SetForUnlockedLevel(int p_currentStars = 0)
	{
		lockedButton.SetActive(false);
        unlockedButton.SetActive(true);

		currentStars = p_currentStars;

		locationNameUnlockedText.gameObject.SetActive(true);
		locationNameUnlockedText.text = locationNameText.text;
		locationNameText.gameObject.SetActive(false);


		if (p_currentStars > 0)
		{
			unplayedObject.SetActive(false);
		}

		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].SetActive(i < currentStars);
		}
	}

	/// <summary>
	/// Index 0 gives the first-star sound, 1 the second, and any other index the third.
	/// </summary>
	private SFX GetStarUnlockSFX(int starIndex)
	{
		if (starIndex == 0)
		{
			return GameParameters.Instance.mapFirstStarSFX;
		}
		else if (starIndex == 1)
		{
			return GameParameters.Instance.mapSecondStarSFX;
		}
		else
		{
			return GameParameters.Instance.mapThirdSFX;
		}
	}

	/// <summary>
	/// After 0.3 s, spawns the unlock particle under this node itself, whereas UnlockStars parents
	/// it under the door image.
	/// </summary>
	private void VfxUnlockAnimation()
	{
		CustomInvoke.Invoke(this, () =>
		{
		var particle = Instantiate(unlockParticleVFX);
		particle.transform.SetParent(transform);
		particle.transform.position = unlockParticlePosition.position;
		particle.transform.localScale = Vector3.one;

		vfxParticles.Add(particle);
		}, 0.3f);
	}

	/// <summary>
	/// After 0.2 s, plays the unlock sound and enables the animator, which starts the unlock
	/// animation.
	/// </summary>
	private void PLayUnlockAnimation()
	{
		CustomInvoke.Invoke(this, () =>
		{
			SFXSingletonPlayer.StaticPlay(GameParameters.Instance.NodeUnlockedSFX, GameParameters.Instance.worldMapAMG);
			unlockAnimator.enabled = true;
		}, 0.2f);
	}

	/// <summary>
	/// The wait lets the reveal be paced like one extra star.
	/// </summary>
	private IEnumerator PlayDiamondUnlockAnimation()
	{
		diamondFound.SetActive(true);
		diamondFound.GetComponent<Animator>().enabled = true;

		yield return new WaitForSeconds(starUnlockDelay);
	}

	private IEnumerator PlayMouseUnlockAnimation()
	{
		mouseFound.SetActive(true);
		mouseFound.GetComponent<Animator>().enabled = true;

		yield return new WaitForSeconds(starUnlockDelay);
	}

	/// <summary>
	/// The same hook sprite is applied to every hook image.
	/// </summary>
	public void SetButtonImageSprites(Sprite background, Sprite unplayed, Sprite played, Sprite locked, Sprite hook, Sprite hole)
	{
		backgroundImage.sprite = background;
		unplayedImage.sprite = unplayed;
		playedImage.sprite = played;
		lockedImage.sprite = locked;
		holeImage.sprite = hole;

		foreach (Image aHookImage in hookImages)
		{
			aHookImage.sprite = hook;
		}
	}

    /// <summary>
    /// Only the level number text is scaled.
    /// </summary>
    public void Magnify(float scale)
    {
		levelNumberText.transform.localScale = new Vector3(scale, scale, scale);
    }

	/// <summary>
	/// Cheat-unlocks every node except MainScreenController's LastLevel, then writes the cheat key
	/// so later lock and paywall setups are skipped.
	/// </summary>
	[CheatFunction(CheatCategory.Data, true)]
	public static void UnlockAllLevels()
	{
		WorldMapDayButton_UI[] worldMapButtons = FindObjectsOfType<WorldMapDayButton_UI>();
		foreach (WorldMapDayButton_UI aWorldMapButton in worldMapButtons)
		{
			if (MainScreenController.Instance.LastLevel != aWorldMapButton.balancing)
				aWorldMapButton.CheatUnlock();
		}
		PlayerData.SaveInt(CheatUnlockKey, 1);
	}

	/// <summary>
	/// Reloads the map so every node reruns Init with the paywall check off.
	/// </summary>
	[CheatFunction(CheatCategory.Debug, true)]
	public static void RemovePaywall()
	{
		cheatPaywall = true;
		LevelsManifest.LoadWorldMap();
	}

	/// <summary>
	/// Limited to nodes in the current chapter, again skipping LastLevel; the cheat key is not
	/// written.
	/// </summary>
	[CheatFunction(CheatCategory.Data, true)]
	private static void UnlockCurrentChapter()
	{
		WorldMapDayButton_UI[] worldMapButtons = FindObjectsOfType<WorldMapDayButton_UI>();
		foreach (WorldMapDayButton_UI aWorldMapButton in worldMapButtons)
		{
			if (MainScreenController.Instance.CurrentChapter == aWorldMapButton.Chapter && MainScreenController.Instance.LastLevel != aWorldMapButton.balancing)
				aWorldMapButton.CheatUnlock();
		}
	}

    /// <summary>
    /// Inclusive bound: a number of 5 unlocks levels 1 to 5. This one does not skip LastLevel and
    /// does not write the cheat key.
    /// </summary>
    [CheatFunction(CheatCategory.Data, true)]
    private static void UnlockLevelsUpToNumber(int levelNumber)
    {
        WorldMapDayButton_UI[] worldMapButtons = FindObjectsOfType<WorldMapDayButton_UI>();

        foreach (WorldMapDayButton_UI aWorldMapButton in worldMapButtons)
        {
            if (aWorldMapButton.balancing.levelNumber <= levelNumber)
                aWorldMapButton.CheatUnlock();
        }
    }
}
