/*
 * A popup that closes itself when its one button is clicked, with the listener added after the
 * base Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPopup : ELRENOR.PopupBaseWindow
{
	[SerializeField] private Button button;

	protected override void Awake()
	{
		base.Awake();
		button.onClick.AddListener(OnClick);
	}

	private void OnClick()
	{
		Close();
	}
}
