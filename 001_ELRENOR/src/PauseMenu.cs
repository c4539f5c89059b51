/*
 * A pause popup that, while open, stops gameplay time and blocks pointer input. It lets the player
 * set music and sound volume, switch full screen, open the how-to-play or settings tabs, and leave
 * or restart the level after a yes/no confirmation. The static OnPauseClicked is the entry point.
 * It reads TimeManager.IsPaused to decide whether to close the cached instance or pop a new one,
 * and records whether that one came from gameplay. OnOpening sets the pause and pointer block, and
 * OnClosed clears them, with the pause touched only when Gameplay is true. Tab state is a flags
 * value whose Howto bit drives the expand and shrink animator triggers.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using System;

public class PauseMenu : PopupBaseWindow
{
	public AnimationCurve Curve;
	internal bool Gameplay;
	/// <summary>
	/// Holds the window last popped by OnPauseClicked; both that method's close branch and
	/// OnContinueButtonClicked close through it.
	/// </summary>
	private static PauseMenu menu;
	private static ObjectiveGauge objectiveGauge;
	[SerializeField] private Slider musicSlider;
	[SerializeField] private Slider soundSlider;
	[SerializeField] private Toggle showHintsToggle;
	[SerializeField] private Toggle fullScreenToggle;
	[SerializeField] private List<Button> buttons;

	[SerializeField] private Image musicImage, soundImage;
	[SerializeField] private Sprite musicOnSprite, musicOffSprite, soundOnSprite, soundOffSprite;

	[SerializeField] private CanvasGroup buttonsGroup, confirmationGroup;
	[SerializeField] private TextMeshProUGUI confirmationText;
	[SerializeField] private Button confirmationButtonYes, confirmationButtonNo;

	[SerializeField] private GameObject exitButtons;
	[SerializeField] private TextMeshProUGUI buildNumberText;

	[SerializeField]
	private string goHomeConfirationKey, restartConfirationKey;

	[SerializeField] private string supportURL = "https://www.support.example/contact-us";

	[SerializeField] private Vector2 compactPopupSize;
	[SerializeField] private RectTransform popupBackground;

	[SerializeField] private GameObject restoreButton, supportButton;

	[SerializeField] private string facebookURL;
	[SerializeField] private GameObject facebookButton;

	// Animations
	private int expandTriggerID = Animator.StringToHash("extend");
	private int shrinkTriggerID = Animator.StringToHash("shrink");

	private float curMusicVolume, curSoundVolume;
	private bool _expanded = false;

	private ELRENOR.BasePopupDialog dialog;

	public static PauseMenu Menu {
		get { return menu; }
	}

	/// <summary>
	/// Toggles on TimeManager.IsPaused rather than on whether a menu is open, so a menu popped with
	/// gameplay false leaves IsPaused unchanged and the next call pops again.
	/// </summary>
	public static void OnPauseClicked(bool gameplay)
	{
		if(!objectiveGauge) objectiveGauge = FindObjectOfType<ObjectiveGauge>();

		if(TimeManager.IsPaused)
		{
			menu.Close();
		}
		else
		{
			menu = PopupManager.PopWindow<PauseMenu>(PopupManager.popupList.pauseMenu);
			menu.Gameplay = gameplay;
		}

	}

	/// <summary>
	/// Fires an animator trigger only when the value actually changes, so repeated sets don't
	/// replay the expand or shrink animation.
	/// </summary>
	private bool Expanded {
		get { return _expanded; }
		set
		{
			if(_expanded == value) return;

			SetTrigger(value ? expandTriggerID : shrinkTriggerID);
			_expanded = value;
		}
	}


	/// <summary>
	/// Runs on every enable, so the sliders pick up volumes changed elsewhere; with no AudioManager
	/// they are made non-interactive instead.
	/// </summary>
	private void OnEnable()
	{
		AudioManager audioManager = AudioManager.Instance;
		if(audioManager)
		{
			SetSlider(musicSlider, audioManager.GetGlobalMusicVolume());
			SetSlider(soundSlider, audioManager.GetGlobalSFXVolume());
		}
		else
		{
			musicSlider.interactable = false;
			soundSlider.interactable = false;
		}

		buildNumberText.text = Application.version;

		// hide non necessary buttons if we are in the main menu
		bool menuInMainMenu = FindObjectOfType<MainScreenController>() != null || FindObjectOfType<MainMenuWindow>() != null;
		if(menuInMainMenu)
		{
			exitButtons.SetActive(false);
			SetCompactPopupSize();
		}

		// Jumps the inherited animator straight to its opened state.
		animator.Play("Opened");
	}

	public void SliderSound(bool music)
	{
		SFX sfx = music ? GameParameters.Instance.sliderMusicDragSFX : GameParameters.Instance.sliderSoundDragSFX;
		SFXSingletonPlayer.StaticPlay(sfx, GameParameters.Instance.worldMapAMG);
	}

	private void SetActiveButtons(bool active)
	{
		foreach(Button button in buttons)
		{
			if(button != null)
				button.gameObject.SetActive(active);
		}
	}

	private void SetSlider(Slider slider, float f)
	{
		slider.value = f;
	}

	private void SetToggle(Toggle toggle, bool val)
	{
		toggle.isOn = val;
	}

	/// <summary>
	/// settings includes the Howto bit (0x2 | 0x1 = 3), so the settings tab also counts as
	/// expanded.
	/// </summary>
	[Flags]
	private enum CurrentTab
	{
		None = 0x00,
		Howto = 0x1,
		settings = 0x2 | Howto
	}

	private void SetCompactPopupSize()
	{
		popupBackground.sizeDelta = compactPopupSize;
	}

	/// <summary>
	/// An open dialog is closed first, with base.Close passed as its callback, so the window closes
	/// only after the dialog has.
	/// </summary>
	public override void Close()
	{
		if(dialog)
			dialog.Close(base.Close);
		else
			base.Close();
	}

	public override void OnOpening()
	{
		if(Gameplay)
			TimeManager.IsPaused = true;
		if(PointerManager.Instance)
			PointerManager.Instance.SetBlockTo(PointerManager.BlockingType.PAUSE, true);

		restoreButton.SetActive(false);
		supportButton.SetActive(false);
		// The Facebook button shows unless the config disables external links.
		facebookButton.SetActive(!PersistentSingleton<Config>.Instance.isDisableExternalLinks);

		base.OnOpening();

		UpdateBuildNumber();

	}

	public override void OnClosed()
	{
		if(Gameplay)
			TimeManager.IsPaused = false;
		if(PointerManager.Instance)
			PointerManager.Instance.SetBlockTo(PointerManager.BlockingType.PAUSE, false);

		base.OnClosed();
	}

	public void OnFacebookButtonClicked()
	{
		currentTab = CurrentTab.None;
		Application.OpenURL(facebookURL);
	}

	public void OnContinueButtonClicked()
	{
		currentTab = CurrentTab.None;
		menu.Close();
	}

	public void OnQuitButtonClicked()
	{
		OpenConfirmationPanel(
			goHomeConfirationKey,
			OnConfirmationHomeYesButtonClicked,
			OnConfirmationHomeNoButtonClicked);
	}

	/// <summary>
	/// Answer 0 only closes the dialog; any other answer force-closes it and goes to the map. The
	/// field is cleared either way.
	/// </summary>
	private void OnQuitDialogAnswer(int answerIndex)
	{
		if(answerIndex == 0)
		{
			dialog.Close();
		}
		else
		{
			dialog.ForceClose();
			GotoMap();
		}
		dialog = null;
	}

	/// <summary>
	/// The level is stopped and the world map loaded only inside the close callback, after the
	/// popup has finished closing.
	/// </summary>
	private void GotoMap()
	{
		Close(() =>
		{
			GameEventSystem.Events.mapQuitSkipEnable.Invoke();
			LevelScheduler.StopCurrentLevel();
			LevelsManifest.LoadWorldMap();
		});
	}

	private void OnTryAgainDialogAnswer(int answerIndex)
	{
		dialog.Close();
		dialog = null;
		// Only answer 1 restarts, and the restart runs as the close callback.
		if(answerIndex == 1) Close(LevelScheduler.RestartLevel);
	}

	public void OnTryAgainButtonClicked()
	{
		OpenConfirmationPanel(
			restartConfirationKey,
			OnConfirmationTryAgainYesButtonClicked,
			OnConfirmationTryAgainNoButtonClicked);
	}

	/// <summary>
	/// Buttons are counted in hierarchy order under the child named "ButtonsLayout"; an index past
	/// the end does nothing.
	/// </summary>
	public void DisableButton(int buttonIndex)
	{
		var buttons = transform.Find("ButtonsLayout").GetComponentsInChildren<Button>();
		if(buttonIndex < buttons.Length)
		{
			buttons[buttonIndex].gameObject.SetActive(false);
		}
	}

	#region Alert Confirmation
	/// <summary>
	/// Old listeners are removed first so callbacks from an earlier confirmation don't fire as
	/// well; then the main buttons are swapped for the confirmation group.
	/// </summary>
	private void OpenConfirmationPanel(string text, System.Action yesAction, System.Action noAction)
	{
		string localizedText = Localization.Localize(text);
		confirmationText.text = localizedText;
		confirmationButtonYes.onClick.RemoveAllListeners();
		confirmationButtonYes.onClick.AddListener(delegate { yesAction(); });
		confirmationButtonNo.onClick.RemoveAllListeners();
		confirmationButtonNo.onClick.AddListener(delegate { noAction(); });
		buttonsGroup.gameObject.SetActive(false);
		confirmationGroup.gameObject.SetActive(true);
	}
	#endregion

	#region Music & Sound

	public void OnMusicVolumeChanged(float f)
	{
		if(AudioManager.Instance)
			AudioManager.Instance.ChangeGlobalMusicVolume(f);

		// Any value under 0.98 shows the off icon, so 0.5 shows off and 1.0 shows on.
		musicImage.sprite = f < 0.98f ? musicOffSprite : musicOnSprite;
	}

	public void OnSoundVolumeChanged(float f)
	{
		if(AudioManager.Instance)
			AudioManager.Instance.ChangeGlobalSFXVolume(f);

		soundImage.sprite = f < 0.98f ? soundOffSprite : soundOnSprite;
	}
	#endregion

	#region Settings
	public void OnShowHintsToggle(bool value)
	{
	}

	public void OnFullScreenToggle(bool value)
	{
		Screen.fullScreen = value;
	}

	private void UpdateBuildNumber()
	{
		buildNumberText.text = Application.version;
	}
	#endregion


	private CurrentTab _ctab;
	/// <summary>
	/// Setting the current tab again closes it: it resets to None and shrinks. Otherwise XOR finds
	/// the changed bits, and only a change in the Howto bit moves Expanded. For example,
	/// None→settings gives diff 3 and expands. Howto→settings gives diff 2, so there is no
	/// animation. Howto→None gives diff 1 and shrinks.
	/// </summary>
	private CurrentTab currentTab
	{
		get { return _ctab; }
		set {
			if(_ctab == value)
			{
				_ctab = CurrentTab.None;
				Expanded = false;
			}
			else
			{
				CurrentTab diff = value ^ _ctab;
				if((diff & CurrentTab.Howto) != 0)
					Expanded = (value & CurrentTab.Howto) != 0;

				_ctab = value;
			}
		}
	}

	#region How to play

	public void OnHowToPlayButtonClicked()
	{
		GameEventSystem.Events.howToPlayPressed.Invoke();
		currentTab = CurrentTab.Howto;
	}
	#endregion

	#region Settings

	public void OnSettingsButtonClicked()
	{
		currentTab = CurrentTab.settings;
	}
	#endregion

	#region Cheat Manager

	public void OnCheatButtonClicked()
	{
		CheatManager.Instance.Show = !CheatManager.Instance.Show;
	}
	#endregion

	#region Alert Confirmation Callbacks

	public void OnConfirmationHomeYesButtonClicked()
	{
		GotoMap();
	}

	public void OnConfirmationHomeNoButtonClicked()
	{
		// Undoes OpenConfirmationPanel's swap, bringing back the main buttons.
		buttonsGroup.gameObject.SetActive(true);
		confirmationGroup.gameObject.SetActive(false);
	}

	public void OnConfirmationTryAgainYesButtonClicked()
	{
		// Restart is passed as the close callback, so the level restarts after the popup has
		// closed.
		Close(LevelScheduler.RestartLevel);
	}

	public void OnConfirmationTryAgainNoButtonClicked()
	{
		buttonsGroup.gameObject.SetActive(true);
		confirmationGroup.gameObject.SetActive(false);
	}
	#endregion
}
