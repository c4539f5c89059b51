/*
 * Static entry point for purchase state and the paywall, forwarding each query and action to one
 * IAPSDK backend. The backend is built lazily on first use of IAP, or eagerly by Init. It is a
 * PremiumIAP when Config disables SDKs, and otherwise a PellaNoIAP over the vending SDK. Level
 * gating combines the backend's free-level count with its unlocked flag.
 */
using System;
using ELRENOR;
using UnityEngine;

namespace PellaNo {
	public static class IAPManager {
		static readonly int[] challengeCounts = new int[] {0, 0, 0, 1, 1, 2, 2, 3, 3, 4};
		static IAPSDK _iap;

		/// <summary>
		/// Always assigns a fresh backend to _iap, so a second call replaces the existing instance.
		/// </summary>
		static IAPSDK CreateIAP() {
			if(PersistentSingleton<Config>.Instance.isDisableSDKs) {
				_iap = new PremiumIAP();
			} else {
				_iap = new PellaNoIAP();
			}
			return _iap;
		}

		static IAPSDK IAP {
			get {
				return _iap ?? CreateIAP();
			}
		}

		public static void Init() {
			CreateIAP();
		}

		public static bool IsLastFreeLevel(LevelBalancing balancing) {
			if(IAP.IsGameUnlocked) return false;

			return balancing.levelNumber == IAP.NumberOfFreeLevels;
		}

		public static int NumberOfFreeChallenges {
			get {
				return 0;
			}
		}

		public static int NumberOfFreeLevels {
			get {
				return IAP.NumberOfFreeLevels;
			}
		}

		/// <summary>
		/// A level is free when its number is within the free count, or when the game is unlocked.
		/// For example, with 5 free levels, level 5 is free and level 6 only if unlocked.
		/// </summary>
		public static bool IsLevelFree(LevelBalancing balancing) {
			if(balancing.levelNumber <= IAP.NumberOfFreeLevels) return true;

			return IAP.IsGameUnlocked;
		}

		/// <summary>
		/// The paywall appears only after the level whose number equals the free count, on a locked
		/// game. In every other case the close action runs at once with true.
		/// </summary>
		public static void PostLevelPaywall(LevelBalancing lastLevel, Action<bool> onCloseAction) {
			if(IsLastFreeLevel(lastLevel)) {
				IAP.ShowPaywall(onCloseAction);
			} else {
				onCloseAction(true);
			}
		}

		public static void OnSupportButtonClick() {
			IAP.SupportCall();
		}

		public static bool IsPremium {
			get {
				return IAP.IsPremium;
			}
		}



		public static void RestorePurchase() {
			IAP.RestorePurchase();
		}

		public static bool IsGameUnlocked {
			get {
				return IAP.IsGameUnlocked;
			}
		}

		public static void ShowPaywall(Action<bool> onCloseAction) {
			IAP.ShowPaywall(onCloseAction);
		}

		[CheatFunction(CheatCategory.Data)]
		static void IAPInformations() {
			string msg = "USING " + IAP.GetType()
				  + "\nGame bought = " + IsGameUnlocked
				  + "\nSegment = " + RemoteSettings.GetString("segment", "Unknown")
				  + "\nNumber of free levels = " + NumberOfFreeLevels
				  + "\nNumber of free challenges = " + NumberOfFreeChallenges
				  + "\nUseAdsRemoteValue = " + AdsManager.Instance.UseAdsRemoteValue
				  + "\nAllowPlayOnAdsErrors = " + AdsManager.AllowPlayOnAdsErrors;
			CheatMessages.Display(msg, 30);
		}

		#region Nested Types
		internal abstract class IAPSDK {
            public abstract bool IsGameUnlocked { get;}
            public abstract int NumberOfFreeLevels { get; }
            public abstract bool IsPremium { get;}
			public abstract void ShowPaywall(Action<bool> onCloseAction);
            public abstract void RestorePurchase();
			public abstract void SupportCall();
		}
		#endregion
	}
}
