/*
 * Base popup for every minigame. It picks a preset for the current level, builds the top bar timer
 * on opening, and counts time down each frame in milliseconds. When the game ends it turns the
 * time left into hearts and a score. Subclasses call a BaseInit overload from InitMiniGameWindow
 * before the window opens, because OnOpening reads the selected preset, heart times and duration
 * that BaseInit fills in. The stopUpdate flag gates the countdown: it is set while opening, taken
 * from freezeOnStart once opened, and set again on finish or close. Results leave through
 * GameEventSystem events.
 */
using System;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public abstract class MiniGameWindow : PopupBaseWindow
{
	/// <summary>
	/// Pairs one level balancing with the presets that may be drawn at random for that level.
	/// </summary>
	[Serializable()]
	public struct LevelPresets
	{
		public LevelBalancing balancing;
		public MiniGamePreset[] presets;
	}


	[HideInInspector] protected MiniGame owner;

	[Header("Mini Game")]
	[Tooltip("The animator of the minigame itself ('Background' object).")]
	[NotNull("You must have an animator on your minigame.")]
	[FormerlySerializedAs("backgroundAnimator")]
	[SerializeField] protected Animator gameplayAnimator;
	[Tooltip("Did the window should be animated during a correct or an incorrect answer?")]
	[SerializeField] private bool animatedFeedbacks;

	/// <summary>
	/// Both this and heartsTimes are in milliseconds, since Update subtracts deltaTime times 1000;
	/// both are copied from the chosen preset.
	/// </summary>
	[HideInInspector] public int gameDuration;
	[HideInInspector] public int[] heartsTimes;
	[SerializeField] private Image Background;
	
	protected Customer _customer;

	protected int timeLeft;
	protected int timeSpent;
	protected MiniGameTopBar_UI topBar;

	private string selectedPresetName;
	private MiniGamePreset.eMiniGameDifficulty selectedPresetDifficulty;

	public RectTransform topBarParent;

	public abstract Type PresetType { get; }
	
	[SerializeField] protected LevelPresets[] levelPresets;
	[SerializeField] protected MiniGameTopBar_UI topBarPrefab;
	[SerializeField] protected MinigameHintInfo hintInfo;
	[SerializeField] protected bool freezeOnStart;
	/// <summary>
	/// Static, so one cheat call affects every minigame window.
	/// </summary>
	protected static bool cheatMinigameSuccess;

	private MiniGamePreset currentMinigamePreset;

	/// <summary>
	/// Prefix of the per-minigame saved flag; the owner's name is appended to it.
	/// </summary>
	public const string MINIGAME_PLAYED_PREFS_KEY = "Minigame_played_";

	internal bool IsTutorial = false;

	public Action OnClosedAction;

	protected bool stopUpdate;
	
	public abstract void InitMiniGameWindow(MiniGame owner, Customer customer);

	protected void ResetTimeLeftToGameDuration()
	{
		timeLeft = gameDuration;
	}

	private void OnEnable()
	{
		GameEventSystem.Events.onClearLevel.AddListener(OnClearLevel, this);
	}

	private void OnDisable()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	/// <summary>
	/// Editor-time check that drops presets of the wrong type from every level entry; a null
	/// levelPresets array is skipped.
	/// </summary>
	private void OnValidate()
	{
		if (levelPresets == null)
		{
			return;
		}
		for (int i = 0; i < levelPresets.Length; i++)
		{
			LevelPresets levelPreset = levelPresets[i];
			for (int j = 0; j < levelPreset.presets.Length; j++)
			{
				MiniGamePreset preset = levelPreset.presets[j];
				if (preset == null)
				{
					continue;
				}
				if (preset.GetType() != PresetType)
				{
					Debug.LogError("Expecting only " + PresetType.Name + " presets in " + name);
					// levelPreset is a struct copy but holds the same array reference, so this
					// write changes the serialized array.
					levelPreset.presets[j] = null;
				}
			}
		}
	}

	public virtual void NodeClick(CheckInNode node)
	{
	}

	/// <summary>
	/// Returns a random preset from the first level entry that matches the current level and whose
	/// draw casts to T; a null or mismatched draw moves on to the next matching entry. With no
	/// match it falls back to the first preset of the first entry and leaves selectedPresetName
	/// unchanged. It throws if T is not PresetType.
	/// </summary>
	private T SelectPreset<T>() where T : MiniGamePreset
	{
		if (PresetType != typeof(T))
		{
			throw new ArgumentException("Wrong preset type requested");
		}

		LevelBalancing currentLvl = Singleton<LevelScheduler>.Instance.CurrentLevel;

		for (int i = 0; i < levelPresets.Length; i++)
		{
			if (currentLvl != levelPresets[i].balancing)
			{
				continue;
			}
			T preset = levelPresets[i].presets.GetElementAtRandomIndex() as T;
			if (preset != null)
			{
				Debug.Log("Selected preset " + preset.name);
				selectedPresetName = preset.name;
				return preset;
			}
		}

		return levelPresets[0].presets[0] as T;
	}

	private PresetType InternalInit<PresetType>(MiniGame owner, Customer customer) where PresetType : MiniGamePreset
	{
		currentMinigamePreset = SelectPreset<PresetType>();
		heartsTimes = currentMinigamePreset.heartsTimes;
		gameDuration = currentMinigamePreset.gameDuration;

		this.owner = owner;
		_customer = customer;

		return currentMinigamePreset as PresetType;
	}

	protected PresetType BaseInit<PresetType>(MiniGame owner, Customer customer) where PresetType : MiniGamePreset
	{
		PresetType preset = SelectPreset<PresetType>();
		currentMinigamePreset = preset;
		heartsTimes = preset.heartsTimes;
		gameDuration = preset.gameDuration;

		this.owner = owner;
		_customer = customer;

		return preset;
	}

	/// <summary>
	/// Same selection as the two-argument overload, then gives this window as context to every
	/// TState behaviour on the gameplay animator. The context step is skipped when no gameplay
	/// animator is assigned.
	/// </summary>
	protected TPreset BaseInit<TPreset, TState, TWindow>(MiniGame owner, Customer customer)
		where TPreset : MiniGamePreset where TState : BaseMinigameState<TWindow>
		where TWindow : MiniGameWindow
	{
		TPreset preset = InternalInit<TPreset>(owner, customer);

		if (gameplayAnimator != null)
		{
			TState[] minigameStates = gameplayAnimator.GetBehaviours<TState>();
			foreach (TState state in minigameStates)
			{
				state.SetContext(this as TWindow);
			}
		}

		return preset;
	}

	public override void OnOpening()
	{
		ResetTimeLeftToGameDuration();

		stopUpdate = true;

		// The top bar is built only once; reopening reuses it and only resets the time and the
		// update flag.
		if (topBar == null)
		{
			if (!topBarParent)
			{
				topBarParent = this.GetComponent<RectTransform>();
			}

			// This "Background" child is moved below under the bar's Popup/Mask children, which
			// places the game's background inside the bar's masked popup.
			Transform popup = topBarParent.Find("Background");

			topBar = UI_Helper.PopUIPrefabWithAnchors(topBarPrefab == null
				? ScriptableObjectSingleton<GameParameters>.Instance.minigameTopbar
				: topBarPrefab, topBarParent);
			// Made the first sibling so it draws behind the window's other children.
			topBar.transform.SetAsFirstSibling();
			topBar.InitWithTimes(heartsTimes, gameDuration, this);
			topBar.UpdateWithTimeLeft(timeLeft);

			string description = Localization.Localize(currentMinigamePreset.Description);

			// A Description of "none" gives no objective text, an empty one gives a placeholder
			// message, and anything else gives the localized text.
			string texte = currentMinigamePreset.Description == "none" ? string.Empty : currentMinigamePreset.Description == string.Empty ? "description text on minigame preset missing, but everything working, hHAHHAHAHA" : description;
			topBar.SetObjective(texte);

			if (Background != null && currentMinigamePreset.BackgroundOverride != null)
			{
				Background.sprite = currentMinigamePreset.BackgroundOverride;
			}

			popup.parent = topBar.transform.Find("Popup").Find("Mask");
		}

		GameEventSystem.Events.miniGameStarted.Invoke(owner);
		
		base.OnOpening();
	}

	/// <summary>
	/// True until SavePlayedStatus stores 1 under this owner's key, which happens on every close.
	/// </summary>
	public bool IsPlayingForFirstTime()
	{
		return PlayerData.LoadInt(MINIGAME_PLAYED_PREFS_KEY + owner.name, 0) == 0;
	}

	private void SavePlayedStatus()
	{
		PlayerData.SaveInt(MINIGAME_PLAYED_PREFS_KEY + owner.name, 1);
	}

	private void OnClearLevel()
	{
		Destroy(gameObject);
	}

	public override void OnClosed()
	{
		SavePlayedStatus();
		base.OnClosed();
	}

	public override void OnOpened()
	{
		// Starts the countdown unless freezeOnStart is set, and pauses an in-game cinematic's root
		// playable; Close sets its speed back to 1.
		stopUpdate = freezeOnStart;

		if(CineDirectorController.Instance.inGameCine)
		{
			CineDirectorController.Instance.Director.playableGraph.GetRootPlayable(0).SetSpeed(0);
		}
		base.OnOpened();
	}

	public override void Close()
	{
		stopUpdate = true;

		// While a cinematic plays, only the overlay dialog event depends on it not being an
		// in-game cinematic; the skip panel event, the speed reset and Resume always run.
		if (CineDirectorController.CinePlaying)
		{
			if (!CineDirectorController.Instance.inGameCine)
			GameEventSystem.Events.overlayDialog.Invoke(true);
			GameEventSystem.Events.hideSkipDialogPanel.Invoke(false);
			CineDirectorController.Instance.Director.playableGraph.GetRootPlayable(0).SetSpeed(1);
			CineDirectorController.Instance.Director.Resume();
		}

		Close(OnClosedAction);
	}

	protected virtual void Update()
	{
		if (stopUpdate)
		{
			return;
		}
		// Converts seconds to whole milliseconds; e.g. 0.0167 s gives 16, and the fraction is
		// dropped each frame.
		UpdateTimeLeft((int)(Time.deltaTime * 1000));
	}

	protected virtual void UpdateTimeLeft(int deltaTimeMilli)
	{
		// This decrement runs even when UpdateTopBar returns early. So during a non-in-game
		// cinematic, or with InfiniteTime, the time keeps falling but the game never finishes from
		// here.
		timeLeft -= deltaTimeMilli;
		UpdateTopBar();
	}

	private void UpdateTopBar()
	{
		if (CineDirectorController.CinePlaying && !CineDirectorController.Instance.inGameCine)
		{
			return;
		}
		
		if (!topBar ||
			owner.InfiniteTime)
		{
			return;
		}

		topBar.UpdateWithTimeLeft(timeLeft);

		// The game finishes only once the time goes strictly below zero; exactly zero keeps it
		// running.
		if (timeLeft < 0)
		{
			OnGameFinished();
		}
	}

	public MiniGamePreset.eMiniGameDifficulty GetPresetDifficulty()
	{
		return selectedPresetDifficulty;
	}
	public string GetPresetName()
	{
		return selectedPresetName;
	}

	public int GetTimeSpent()
	{
		return timeSpent;
	}

	public int GetTimeLeft()
	{
		return timeLeft;
	}

	public MiniGame GetOwner()
	{
		return owner;
	}

	public virtual void OnGameFinished()
	{
		stopUpdate = true;

		if (IsTutorial)
		{
			Close();
			GameEventSystem.Events.miniGameFinished.Invoke(owner);
			return;
		}

		// A heart survives when its time is below the time left; e.g. heart times 5000, 15000 and
		// 25000 with 20000 left leave 2 hearts.
		int heartsRemaining = 0;
		foreach (int heartsTime in heartsTimes)
		{
			if (heartsTime < timeLeft)
			{
				heartsRemaining++;
			}
		}
		int finalScore = 0;
		if (heartsRemaining > 0)
		{
			// Without configured scores it logs and returns before setting the score or closing
			// the window.
			if (currentMinigamePreset.scoreForHeart.Count <= 0)
			{
				Debug.LogErrorFormat("Score for heart are not assigned in minigamePreset {0}", currentMinigamePreset);
				return;
			}
			// Scores are indexed by surviving hearts minus one, so 2 hearts read scoreForHeart[1].
			finalScore = currentMinigamePreset.scoreForHeart[heartsRemaining - 1];
			GameEventSystem.Events.miniGameSuccess.Invoke(heartsRemaining);
		}
		else
		{
			// This receives the owner's previous FinalScore, because the new score of 0 is written
			// only after the call.
			OnGameFailed(owner.FinalScore);
		}

		owner.FinalScore = finalScore;

		owner.SucceedEventScore = heartsRemaining;
		Close();
		GameEventSystem.Events.miniGameFinished.Invoke(owner);
	}

	/// <summary>
	/// Drains timeLeft at challengeScoreSpeed per second and refreshes the bar each frame, then
	/// closes and reports the game finished.
	/// </summary>
	private System.Collections.IEnumerator FillScore()
	{
		float speed = ScriptableObjectSingleton<GameParameters>.Instance.challengeScoreSpeed;
		while (timeLeft > 0)
		{
			timeLeft = (int) (timeLeft - (speed * Time.deltaTime));
			topBar.UpdateWithTimeLeft(timeLeft);
			yield return null;
		}

		Close();
		GameEventSystem.Events.miniGameFinished.Invoke(owner);
	}

	/// <summary>
	/// Freezes the timer and plays success feedback; scoring still happens in OnGameFinished.
	/// </summary>
	public virtual void OnGameCompleted()
	{
		stopUpdate = true;
		_animator.SetTrigger("correct");
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.miniGameCompletedSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
	}

	protected virtual void OnGameFailed(int score)
	{
		SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.miniGameFailedSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
		GameEventSystem.Events.miniGameFailed.Invoke(owner);
	}

	public virtual void OnGameCorrect()
	{
		if (animatedFeedbacks)
		{
			_animator.SetTrigger("correct");
		}
		SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.miniGameCorrectSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
		GameEventSystem.Events.miniGameProgress.Invoke(owner);
	}

	/// <summary>
	/// Also requests a VFX at the given transform and can mute the sound; unlike the parameterless
	/// overload it raises no progress event.
	/// </summary>
	public virtual void OnGameCorrect(Transform vfxPosition, string vfxName, bool playSound)
	{
		if (animatedFeedbacks)
		{
			_animator.SetTrigger("correct");
		}
		if (playSound)
		{
			SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.miniGameCorrectSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
		}
		GameEventSystem.Events.vfx.Invoke(new VFXPosition(vfxPosition, vfxName));
	}

	public virtual void OnGameIncorrect()
	{
		if (animatedFeedbacks)
		{
			_animator.SetTrigger("incorrect");
		}
		SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.miniGameIncorrectSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
	}

	public void StopUpdate()
	{
		stopUpdate = true;
	}

	public void ResumeUpdate()
	{
		stopUpdate = false;
	}


	public virtual void ShowHint()
	{
		if (hintInfo != null && !string.IsNullOrEmpty(hintInfo.HintText))
		{
			GameEventSystem.Events.requestMinigameHint.Invoke(hintInfo);
		}
	}

	public virtual void HideHint()
	{
		GameEventSystem.Events.closeMinigameHint.Invoke();
	}

	/// <summary>
	/// The penalty is a share of the full duration; e.g. ratio 0.1 on 30000 ms removes 3000.
	/// Because the result is clamped at 0, UpdateTopBar's finish check, which needs a negative
	/// value, fires only after a later Update subtracts more.
	/// </summary>
	protected void LooseTime(float timeRatio)
	{
		OnGameIncorrect();
		timeLeft -= (int) (gameDuration * timeRatio);
		if (timeLeft < 0)
		{
			timeLeft = 0;
		}
		UpdateTopBar();
	}

	[CheatFunction(CheatCategory.InGame, true)]
	public static void FinishMiniGame()
	{
		MiniGameWindow miniGame = FindObjectOfType<MiniGameWindow>();
		if (miniGame)
		{
			miniGame.OnGameFinished();
		}
	}

	/// <summary>
	/// Copies the given customer, or spawns a new one when none is given, then removes its
	/// CharacterShadow child and resets its transform.
	/// </summary>
	protected Customer CloneCustomer(Customer customer)
	{
		Customer instance = customer
			? Instantiate(customer)
			: Singleton<CustomerSpawner>.Instance.InstantiateCustomer<Customer>(null, null);

		Transform shadow = instance.transform.FindRecursive("CharacterShadow");
		if (shadow)
		{
			Destroy(shadow.gameObject);
		}
		instance.transform.Reset();

		return instance;
	}

	/// <summary>
	/// Also starts anim on the copy's character and flags the character to animate in minigames.
	/// </summary>
	protected Customer CloneCustomer(Customer customer, ref TimedAnimation anim)
	{
		Customer instance = CloneCustomer(customer);
		anim.StartPlayOn(instance.Character);
		instance.Character.AnimateInMinigames = true;
		return instance;
	}

	[CheatFunction(CheatCategory.InGame, true)]
	public static void AlwaysSuccessMinigames()
	{
		cheatMinigameSuccess = true;
	}
}
