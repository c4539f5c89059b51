/*
 * Purchase backend over the native vending and promotion SDKs. Constructing it initializes the SDK
 * and creates a persistent object for running coroutines. ShowPaywall starts a waiting coroutine
 * and then asks the SDK for the paywall. Native callbacks only set static flags through Finish,
 * and the coroutine later runs the caller's action and raises OnPaywallClosed from the frame loop.
 */
using System;
using ELRENOR;
using static ELRENOR.GameEventSystem;
using UnityEngine;


namespace PellaNo {
	using AOT;
	using obrario;
	using static ELRENOR.Core.CollectionsExtensions;

	internal class PellaNoIAP : IAPManager.IAPSDK {
		static CoroutineStarter coroutineStarter;
		/// <summary>
		/// These fields are the hand-off between native callbacks and DoCloseAction. Finish stores
		/// the canceled flag in callCloseActionParam and sets callCloseAction, which the waiting
		/// coroutine polls each frame.
		/// </summary>
		static bool callCloseAction = false;
		static bool callCloseActionParam;
		/// <summary>
		/// Non-null while a paywall flow is waiting for its close result; DoCloseAction clears it
		/// before running the action.
		/// </summary>
		static Coroutine closeActionCoroutine;

		//		Filled by the SDK
		static int errorCode;
		static PellaNoSdk.LoggerListener loggerListenerDelegate;
		static PellaNoSdk.GlobalIdListener globalIdListenerDelegate;

		public PellaNoIAP() {
			PellaNoSdk.setLogLevel(LogLevel.kLogLevelError, LoggerListener);
			PellaNoSdk.sdkInitialize(myGlobalIdListener);
			Debug.LogError("Sdk init called");
			coroutineStarter = new GameObject().AddComponent<CoroutineStarter>();
			GameObject.DontDestroyOnLoad(coroutineStarter.gameObject);
			if(!coroutineStarter) throw new System.Exception("Could not get a coroutine starter");
		}

		[MonoPInvokeCallback(typeof(PellaNoSdk.GlobalIdListener))]
		protected static void myGlobalIdListener(string globalId, IntPtr param) {
		}

		public override bool IsGameUnlocked {
			get {
				return Vending.isFullGameUnlocked();
			}
		}

		public override bool IsPremium {
			get {
				return false;
			}
		}

		public override int NumberOfFreeLevels {
			get {
				return Vending.getNumberOfFreeLevels();
			}
		}

		static System.Collections.IEnumerator DoCloseAction(Action<bool> action) {
			// Cleared when the coroutine starts, before showPayWall is called, so a flag left set
			// by an earlier flow does not end this one at once.
			callCloseAction = false;
			while(!callCloseAction) {
				yield return null;
			}

			closeActionCoroutine = null;

			if(action != null) {
				action(callCloseActionParam);
			}

		 Events.OnPaywallClosed.Invoke(); // En theorie onCLosedAction est la meme chose
		}

		public override void ShowPaywall(Action<bool> onCloseAction) {
			Vending.ClosedCallbackDelegate payWallClosedCallback = _payWallClosedCallback;
			// A request made while a flow is pending shows no second paywall; its action gets true
			// immediately.
			if(closeActionCoroutine != null) {
				if(onCloseAction != null) {
					onCloseAction(true);
				}
			} else {
				closeActionCoroutine = coroutineStarter.StartCoroutine(DoCloseAction(onCloseAction));
				if(Vending.showPayWall(payWallClosedCallback, IntPtr.Zero, ref errorCode)) {
					Events.OnPaywallShowed.Invoke();
				} else {
					var dialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup, false, false);
					GameParameters gameParameters = ScriptableObjectSingleton<GameParameters>.Instance;
					dialog.Init(
						i => {
							dialog.Close(() => Finish(true));
						},
						Localization.Localize(gameParameters.paywallNetworkErrorTitle),
						Localization.Localize(gameParameters.paywallNetworkErrorMessage),
						Localization.Localize("game_ok")
					);
				}
			}
		}

		[MonoPInvokeCallback(typeof(Vending.ClosedCallbackDelegate))]
		static void _payWallClosedCallback(bool canceled, IntPtr param) {
			// On cancel the SDK may show a promotion instead. If it does, finishing waits for
			// _promotionClosedCallback, which reports canceled.
			if(canceled) {
				Promotion.ClosedCallbackDelegate promotionClosedCallback = _promotionClosedCallback;
				bool shouldShow = Promotion.enforce(PromotionEvent.PayWallCancel(), promotionClosedCallback, IntPtr.Zero);
				if(shouldShow) {
					return;
				}
			}
			Finish(canceled);
		}

		static void Finish(bool canceled) {
			callCloseActionParam = canceled;
			callCloseAction = true;

		}

		[MonoPInvokeCallback(typeof(Promotion.ClosedCallbackDelegate))]
		public static void _promotionClosedCallback(IntPtr param) {
			Finish(true);
		}

		static readonly string[] LogLevelNames = new string[] { "kLogLevelNone", "kLogLevelFatal", "kLogLevelError", "kLogLevelWarn", "kLogLevelInfo", "kLogLevelDebug", "kLogLevelAll" };

		[MonoPInvokeCallback(typeof(PellaNoSdk.LoggerListener))]
		static bool LoggerListener(int logLevel, string tag, string msg) {
			// Prints the level's name, taken from LogLevelNames via Modulo, followed by the tag
			// and the message.
			Debug.LogFormat("{0} {1} {2}", LogLevelNames.Modulo(logLevel), tag, msg);
			return true;
		}

		public override void RestorePurchase() {
			Vending.restorePurchases();
		}

		public override void SupportCall() {
			var level = new Level(50, 50, LevelType.kLevelNormal);
			Promotion.enforce(PromotionEvent.LevelEndLost(level));
		}
	}
}
