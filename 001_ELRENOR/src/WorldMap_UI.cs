/*
 * Singleton world map that pages through locations with a ScrollSnap and titles each page with its
 * location name. Init fades in the current location's music, opens the page requested through
 * GotoPage, unpauses and then runs the base initialisation. Each LateUpdate checks the page and,
 * on a change, fades the title out, swaps its text and fades it back in. The last selected level
 * is saved by name and looked up again in the levels manifest.
 */
using System.Collections;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI.Extensions;


public class WorldMap_UI : Singleton<WorldMap_UI>
{

	[SerializeField]
	private float titleTransitionSpeed = 1f;

	[SerializeField]
	private TextMeshProUGUI titleText;

	[SerializeField]
	private Location[] locations;

	//mirror of Locations that contain the locations' name
	[SerializeField]
	private string[] locationNames;

	private ScrollSnap scrollSnap;

	/// <summary>
	/// Page requested by GotoPage, stored so that a request made before Init still applies once
	/// scrollSnap exists.
	/// </summary>
	private int wantedPage;

	const string LAST_LEVEL_PLAYED_KEY = "LAST_PLAYED_LEVEL";

	static SavedString lastSelectedLevelName = new SavedString(LAST_LEVEL_PLAYED_KEY, string.Empty);

	/// <summary>
	/// Saved as the level name under LAST_PLAYED_LEVEL; returns null when no name is saved or no
	/// manifest instance exists.
	/// </summary>
	public static LevelBalancing lastSelectedlevel
	{
		get
		{
			if (string.IsNullOrEmpty(lastSelectedLevelName))
				return null;

			LevelsManifest manifest = ScriptableObjectSingleton<LevelsManifest>.Instance;

			return manifest ? manifest.GetLevelByName(lastSelectedLevelName.Value) : null;
		}

		set
		{
			lastSelectedLevelName.Value = value.name;
		}
	}

	/// <summary>
	/// Starts at -1 so the first LateUpdate always sets the title.
	/// </summary>
	private int displayedPage = -1;

	public override IEnumerator Init()
	{
		CheatManager.Instance.Show = false;

		if (Singleton<MusicManager>.Instance)
		{
			var location = Location.GetCurrentLocation();
			if (location)
			{
				Singleton<MusicManager>.Instance.FadeIn(location.locationMusic);
			}
		}

		scrollSnap = GetComponent<ScrollSnap>();
		scrollSnap.ChangePage(wantedPage);
		scrollSnap.ResetPage();

		ELRENOR.GameEventSystem.Events.pauseChanged.Invoke(false);

		return base.Init();
	}

	void DisplayLocationName()
	{

		var current = scrollSnap.CurrentPage();

		if (displayedPage == current)
		{
			return;
		}
		//just changed page
		displayedPage = current;

		string locationName = string.Empty;

		if (displayedPage >= locationNames.Length || locationNames[displayedPage] == null)
		{
			Debug.LogWarning("You haven't set enough locations in WorldMap_UI compared to the number of pages you need to display");
		}
		else
		{
			locationName = locationNames[displayedPage];
		}
		// Stops a title fade in progress before starting the next one; any other coroutine on this
		// component stops too.
		StopAllCoroutines();
		StartCoroutine(SetTitleText(locationName));

	}

	IEnumerator SetTitleText(string title)
	{
		var titleColor = titleText.color;

		var wantedAlpha = 1f;

		// Alpha moves by titleTransitionSpeed per frame, not per second: with 0.25 the title fades
		// out in four frames and back in over four more.
		while (wantedAlpha > 0f)
		{
			wantedAlpha = Mathf.Clamp01(wantedAlpha - titleTransitionSpeed);
			titleColor.a = wantedAlpha;
			titleText.color = titleColor;

			yield return new WaitForEndOfFrame();
		}

		titleText.text = title;

		while (wantedAlpha < 1f)
		{
			wantedAlpha = Mathf.Clamp01(wantedAlpha + titleTransitionSpeed);
			titleColor.a = wantedAlpha;
			titleText.color = titleColor;
			yield return new WaitForEndOfFrame();
		}
		yield return null;
	}

	void LateUpdate()
	{
		DisplayLocationName();
	}
	/// <summary>
	/// Waits a fixed 1.5 seconds, then calls onFinished.
	/// </summary>
	public IEnumerator GotoPage(int page, System.Action onFinished)
	{
		yield return new WaitForSeconds(1.5f);

		onFinished();
	}

	public void GotoPage(int page)
	{
		wantedPage = page;
		if (scrollSnap)
		{
			scrollSnap.ChangePage(wantedPage);
			scrollSnap.ResetPage();
		}
	}

	public void OnPauseButtonPressed()
	{
		PauseMenu.OnPauseClicked(false);
		PauseMenu.Menu.DisableButton(0);
	}
}
