/*
 * Backend that treats the game as unlocked and premium, reports int.MaxValue free levels so every
 * level is free, and answers the paywall by calling its action with true.
 */
using System;

namespace PellaNo {
	internal class PremiumIAP : IAPManager.IAPSDK {


		public override bool IsGameUnlocked {
			get {
				return true;
			}
		}

		public override int NumberOfFreeLevels {
			get {
				return int.MaxValue;
			}
		}

		public override bool IsPremium {
			get {
				return true;
			}
		}

		public override void ShowPaywall(Action<bool> onCloseAction) {
			onCloseAction(true);
		}

		public override void RestorePurchase() {
		}

		public override void SupportCall() {
		}
	} 
}
