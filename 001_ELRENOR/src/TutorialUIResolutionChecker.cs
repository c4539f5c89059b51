/*
 * On enable, shows either the horizontal or the vertical tutorial UI, whichever the current screen
 * ratio asks for.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class TutorialUIResolutionChecker : MonoBehaviour {

	[SerializeField]
	private GameObject horozintalUI;
	[SerializeField]
	private GameObject verticalUI;

	private void OnEnable() {
		horozintalUI.SetActive(ScreenRatio.CurrentRatio.horizontalTutorialUI);
		verticalUI.SetActive(!ScreenRatio.CurrentRatio.horizontalTutorialUI);
    }
}
