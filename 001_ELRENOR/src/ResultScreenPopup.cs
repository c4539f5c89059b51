/*
 * The end-of-level result popup. Initialize reads the score and works out the stars. It plays
 * success or failure music and fires the first-completion events, comparing against the saved best
 * before merging this play into it. OnSuccess and OnFailed are the hooks for subclasses. Opening
 * animates the score bar. Continue and try again both first report this play to
 * PellaNoPromotionWrapper. Continue then fades the camera and closes, queuing an event chosen by
 * the star count to run after close.
 */
using System.Collections;
using UnityEngine;

public class ResultScreenPopup : ELRENOR.PopupBaseWindow
{
	[SerializeField] protected ScoreBar_UI scoreBar;

	protected int bestPreviousStars;
	protected LevelBalancing currentBalancing;
	protected System.Action extraStuffOnClosed;
	protected int playerScore;

	public virtual void Initialize()
	{
		// Without a LevelScheduler it returns at once, leaving score and balancing at their
		// defaults.
		if(!ELRENOR.Singleton<LevelScheduler>.Instance) return;

		Customer[] customers = FindObjectsOfType<Customer>();
		foreach(Customer customer in customers)
		{
			Destroy(customer.gameObject);
		}

		ScoreSystem scoreSystem = ELRENOR.AutoSingleton<ScoreSystem>.Instance;
		playerScore = scoreSystem.GetScore();

		currentBalancing = ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel;
		scoreBar.InitWithBalancing(currentBalancing);

		int starsObtained = LevelScheduler.GetStarsObtained(currentBalancing, playerScore);

		// A level with no saved result starts from a fresh LevelResult, so the previous best is
		// that object's default.
		ScoreSystem.LevelResult result = ScoreSystem.HasLevelResult(currentBalancing) ? ScoreSystem.GetLevelResult(currentBalancing) : new ScoreSystem.LevelResult();
		bestPreviousStars = result.starsReached;

		if(starsObtained > 0)
		{
			ELRENOR.Singleton<ELRENOR.MusicManager>.Instance.Play(ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.dayEndSuccessMusic, true);
			// These checks read bestPreviousStars, taken before the merge below, so they fire only
			// on the first success or the first three stars.
			if(bestPreviousStars == 0) ELRENOR.GameEventSystem.Events.levelCompletedForTheFirstTime.Invoke(currentBalancing);
			if(starsObtained == 3 && bestPreviousStars < 3) ELRENOR.GameEventSystem.Events.levelCompletedWithThreeStarsForTheFirstTime.Invoke(currentBalancing);
			OnSuccess();
		}
		else
		{
			ELRENOR.Singleton<ELRENOR.MusicManager>.Instance.Play(ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.dayEndFailedMusic, true);
			OnFailed();
		}

		if(!!scoreBar) scoreBar.SetPreviousBestStars(bestPreviousStars);

		// Each field keeps its best. A saved 2 stars and 1500 points plus a play of 1 star and
		// 1800 points saves 2 stars and 1800. The OR'd flags never clear once set, and the
		// objective counts only when the merged stars are above zero.
		result.bestScore = Mathf.Max(playerScore, result.bestScore);
		result.starsReached = Mathf.Max(starsObtained, result.starsReached);

		result.mouseFound |= scoreSystem.HasFoundMouse;
		result.objectiveCompleted |= result.starsReached > 0 && scoreSystem.HasCompletedObjective;

		ScoreSystem.SaveLevelResult(currentBalancing, result);

		ELRENOR.GameEventSystem.Events.onResultScreen.Invoke(currentBalancing);
	}

	public override void OnClosed()
	{
		base.OnClosed();
		// Runs after the base close so queued events fire once the popup is closed.
		if(extraStuffOnClosed != null) extraStuffOnClosed();
	}

	public virtual void OnContinueButtonPressed()
	{
		StartCoroutine(ClickFade());
	}

	public override void OnOpened()
	{
		StartCoroutine(FillScore());
		base.OnOpened();
	}

	public virtual void OnTryAgainButtonClicked()
	{
		PellaNoPromotionWrapper.OnLevelFinished(LevelFinished(), () => Close(LevelScheduler.RestartLevel));
	}

	protected virtual IEnumerator FillScore()
	{
		// A popup that opens at once gets here before Initialize has set the score: one frame lets it.
		yield return null;
		yield return scoreBar.FillWithAnimation(playerScore);
	}

	/// <summary>
	/// The star count here comes from ScoreSystem's own record, and it decides which event runs
	/// after close.
	/// </summary>
	protected void OnContnue()
	{
		ELRENOR.SFXSingletonPlayer.Instance.StopAll();
		if(ELRENOR.AutoSingleton<ScoreSystem>.Instance.GetStarsReached() > 0)
		{
			extraStuffOnClosed += () => ELRENOR.GameEventSystem.Events.endOfShiftContinuePressed.Invoke();
		} else
		{
			extraStuffOnClosed += () => ELRENOR.GameEventSystem.Events.outroFinished.Invoke();
		}

		Close();
	}

	/// <summary>
	/// This play's result for the promotion and the native tracker: won with a star, the level
	/// numbered in its chapter, ten levels or five challenges to a chapter.
	/// </summary>
	private LevelFinishedEventData LevelFinished()
	{
		// Normal level 23 gives (22)/10+1 = chapter 3 and 22%10+1 = level 3. Challenge 7 gives
		// 6/5+1 = chapter 2 and 6%5+1 = level 2.
		int perChapter = currentBalancing.isChallenge ? 5 : 10;
		int stars = LevelScheduler.GetStarsObtained(currentBalancing, playerScore);
		obrario.LevelType type = currentBalancing.isChallenge ? obrario.LevelType.kLevelChallenge : obrario.LevelType.kLevelNormal;
		return new LevelFinishedEventData
		{
			won = stars > 0,
			stars = stars,
			isMouseCollected = ELRENOR.AutoSingleton<ScoreSystem>.Instance.HasFoundMouse,
			level = new obrario.Level((currentBalancing.levelNumber - 1) / perChapter + 1, (currentBalancing.levelNumber - 1) % perChapter + 1, type)
		};
	}

	protected virtual void OnFailed()
	{
	}

	protected virtual void OnSuccess()
	{
	}

	private IEnumerator ClickFade()
	{
		// The game goes on once the level end's promotion has closed.
		yield return PellaNoPromotionWrapper.OnLevelFinished(LevelFinished());
		// Fades the camera over 0.5, then waits the cinematic fade time before continuing.
		ELRENOR.Singleton<CameraGroup>.Instance.FadeCamera(true, 0.5f);
		yield return new WaitForSeconds(InGameCinematicSceneLoader.FadeInTime);
		OnContnue();
	}
}
