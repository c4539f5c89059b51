/*
 * Removes its own game object on enable when the game is already unlocked or the config disables
 * SDKs. Otherwise it listens for the paywall-closed event while enabled, and on disable drops
 * every event and click listener.
 */
using ELRENOR;
using static ELRENOR.GameEventSystem;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PellaNo {
	public class BuyGameButton : ELRENORMono {
		[UnityEngine.SerializeField] private Button button;
		public LevelBalancing balancing { get; set; }

		private void OnEnable() {
			if(IAPManager.IsGameUnlocked || PersistentSingleton<Config>.Instance.isDisableSDKs) {
				Destroy(gameObject);
			} else {
				using(var context = Context(this)) {
				EventHolder events = (EventHolder)context;
				events.OnPaywallClosed.AddListener(OnPaywallClosed);
				}
			}
		}

		private void OnDisable() {
			UnregisterFromAllEvents(this);
			button.onClick.RemoveAllListeners();
		}

		private void OnPaywallClosed() {
		}
	}
}
