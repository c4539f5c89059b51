/*
 * Lets the shop button be pressed only once the saved "AllLevels" count is above zero, and
 * otherwise shows the lock object. The check runs on enable and again whenever the shop tutorial
 * passed event fires.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class ShopButtonTutorialDisabler : MonoBehaviour {
	[SerializeField]
	private Button Button;
	[SerializeField]
	private GameObject lockObj;

	private void OnEnable() {
		using (GameEventSystem.Context(this)) {
            EventHolder events = GameEventSystem.Events;
			events.shopTutorialPassed.AddListener(CheckUnlock);
		}
		CheckUnlock();
	}
	private void CheckUnlock() {
		int levelsReached = PlayerData.LoadInt("AllLevels", 0);
		Button.interactable = levelsReached > 0;
		if (lockObj != null) {
			lockObj.SetActive(!Button.interactable);
		}
	}
}
