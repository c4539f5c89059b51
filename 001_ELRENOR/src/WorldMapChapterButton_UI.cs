/*
 * Drives a world-map chapter button. On Start it finds the MainScreenController above it, labels
 * both the locked and unlocked variants with chapterNumber, and fills a star bar from the stars
 * earned on the level buttons under levelButtonsParent. Unlocked clicks forward a chapter number
 * to the screen controller, and locked clicks open a notice dialog. Events registered for this
 * object are unregistered when it is destroyed.
 */
using System.Collections;
using ELRENOR;
using TMPro;
using UnityEngine;

public class WorldMapChapterButton_UI : ELRENORMono {

    [SerializeField]
	private Transform levelButtonsParent;

    [SerializeField]
	private int chapterNumber;

    [SerializeField]
	private WorldMapChapterButton_UI mustBeCompleted;

	[SerializeField]
	private GameObject lockedButton;

	[SerializeField]
	private GameObject unlockedButton;

	[SerializeField]
	[Tooltip("Delay after each star unlock")]
	private float starUnlockDelay;

	[SerializeField]
	private FillImage starsFillImage;

	[SerializeField]
	private TextMeshProUGUI starsText;

	[Tooltip("Delay before unlocking next levels")]
	[SerializeField]
	private float nextChaptersUnlockDelay = 1f;

	[Tooltip("Delay before opening unlocked play menu")]
	[SerializeField]
	private float openPlayMenuDelay = 2f;
	
	public TextMeshProUGUI chapterNumberUnlocked;
	public TextMeshProUGUI chapterNumberLocked;

	private MainScreenController screenController;	

	private BasePopupDialog lockedDialog;

	private WorldMapDayButton_UI[] levelButtons;	

	private void Start() {
		screenController = GetComponentInParent<MainScreenController>();

		chapterNumberUnlocked.text = "Chapter " + chapterNumber;
		chapterNumberLocked.text = "Chapter " + chapterNumber;

		InitStarCount();
	}	

	private void OnDestroy() {
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	private void OnEnable() {
	}

	public override IEnumerator Init() {
		yield return base.Init();
	}

	private IEnumerator AutoOpen() {
		yield return new WaitForSeconds(openPlayMenuDelay);
	}

	/// <summary>
	/// Waits nextChaptersUnlockDelay seconds, runs the unlock animation, then waits
	/// openPlayMenuDelay more seconds through AutoOpen.
	/// </summary>
	private IEnumerator Unlock() {
		yield return new WaitForSeconds(nextChaptersUnlockDelay);		
		PLayUnlockAnimation();
		yield return AutoOpen();
	}

	/// <summary>
	/// Uses the chapter number passed in by the caller, not the serialized chapterNumber field.
	/// </summary>
	public void OnButtonClicked(int chapterNumber) {		
        screenController.OnChapterClick(chapterNumber);
	}

	public void OnButtonLockedClicked() {
		// Only one notice dialog opens at a time. OnLockedDialogAnswer closes it and clears the
		// reference so the next click can open another.
		if (lockedDialog == null) {
			string desc = Localization.Localize("worldMap_completePrevious");
			lockedDialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup);
			lockedDialog.Init(OnLockedDialogAnswer, "Chapter is locked", desc, new string[] { Localization.Localize("game_ok") });
		}
	}

	private void OnLockedDialogAnswer(int answerIndex) {
		lockedDialog.Close();
		lockedDialog = null;
	}

	private void SetForLockedLevel() {
		lockedButton.SetActive(true);
		unlockedButton.SetActive(false);
	}

	private void SetForUnlockedLevel(int p_currentStars = 0) {
		lockedButton.SetActive(false);
		unlockedButton.SetActive(true);
	}

	private void PLayUnlockAnimation()
    {
		
	}	

	private void InitStarCount() {

		// Without a level button parent, the star bar and the text are left unchanged.
		if (levelButtonsParent == null){
			return;
		}
		
		levelButtons = levelButtonsParent.GetComponentsInChildren<WorldMapDayButton_UI>();
		int starsCollected = LevelsReachedStarsAmount();
		// Each level counts for three stars, so 5 level buttons with 7 stars earned fill the bar
		// to 7/15 and the text reads "7/15".
		int totalStars = 3 * levelButtons.Length;
		starsFillImage.Fill((float)starsCollected / (float)totalStars);
		starsText.text = starsCollected + "/" + totalStars;
	}

	private int LevelsReachedStarsAmount()
    {
		int levelsReachedStars = 0;
		foreach (WorldMapDayButton_UI ld in levelButtons)
		{
			// Skips destroyed buttons and buttons without balancing data, and adds stars only for
			// levels that have a stored result.
			if (ld && ld.GetBalancing())
			{
				LevelBalancing levelBal = ld.GetBalancing();
				if (ScoreSystem.HasLevelResult(levelBal))
                {
                    ScoreSystem.LevelResult levelScoreRes = ScoreSystem.GetLevelResult(levelBal);
					levelsReachedStars += levelScoreRes.starsReached;
                }
				
			}		
		}
		return levelsReachedStars;
	}
}
