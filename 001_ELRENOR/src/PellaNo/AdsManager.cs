using ELRENOR;
using static ELRENOR.GameEventSystem;
using UnityEngine;

namespace PellaNo {
	/// <summary>
	/// Manage the support for displaying advertisements in the game.
	/// </summary>
	public class AdsManager : Singleton<AdsManager> {
		[Tooltip("If true, live ads will be shown (Use only for final, official build or for *intended* real ad tests!). If false, will show debug ads.")]
		[SerializeField] private bool liveAds;

		[Tooltip("If true, no ads will be shown, live or debug.")]
		[SerializeField] private bool noAds;

		/// <summary>
		/// Cached after the first read, so a remote settings update later in the session does not
		/// change it.
		/// </summary>
		private static bool? _allowPlayOnAdsErrors;

		private AdsStatus _status;

		private IAdEngine adEngine;

		private CallbackWrapper callbackWrapper;

		/// <summary>
		/// Whether to allow play if this is a has error with ads.
		/// </summary>
		public static bool AllowPlayOnAdsErrors {
			get {
				if(_allowPlayOnAdsErrors == null) {
					// "Error" is the sentinel for a missing remote value; only then is the last
					// value saved in PlayerPrefs used.
					string value = RemoteSettings.GetString("allowPlayOnAdsErrors", "Error");
					if(value == "Error") {
						value = PlayerPrefs.GetString("allowPlayOnAdsErrors", "No");
					} else {
						//We save the value so that it will still be available in case of a Remote setting error
						PlayerPrefs.SetString("allowPlayOnAdsErrors", value);
					}

					// Only the exact string "Yes" allows play; anything else, including the "No"
					// default, blocks it.
					_allowPlayOnAdsErrors = value == "Yes";
				}

				return _allowPlayOnAdsErrors.Value;
			}
		}

		public static bool UseLiveAds {
			get {
				return Instance != null && Instance.liveAds;
			}
		}

		public AdsStatus Status {
			get {
				// While the remote ads switch is off, callers always see NotUsingAds, whatever was
				// last stored.
				return UseAdsRemoteValue ? _status : AdsStatus.NotUsingAds;
			}
			private set {
				_status = value;
			}
		}

		public bool UseAdsRemoteValue { get; private set; }

		/// <summary>
		/// Shows an ad even if its not supposed to due to being a even level.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public static void ForceAd(AdCallback callback) {
			// The force wrapper carries no level, so its error event is sent with a null level.
			Instance.callbackWrapper = CallbackWrapper.ForceAdWrapper(callback);
			Instance._ForceAd(Instance.callbackWrapper.Callback);
		}

		/// <summary>
		/// Shows an ad if neasesary
		/// </summary>
		/// <param name="level">Level.</param>
		/// <param name="callback">Callback.</param>
		public static void ShowAd(LevelBalancing level, AdCallback callback) {
			// Reads the instance field directly, so this throws if no AdsManager exists yet.
			if(!instance.noAds) {
				Instance.ShowAdIfRequired(level, callback);
			} else {
				callback.Invoke(AdStatus.WATCHED);
			}
		}

		// --------------------------
		// MonoBehaviour API
		// --------------------------

		protected override void Awake() {
			base.Awake();

			Status = AdsStatus.NotUsingAds;
			// Until this handler runs, UseAdsRemoteValue stays false and ShowAdIfRequired treats
			// every level as free.
			RemoteSettings.Updated += HandleRemoteSettings;
			adEngine = new AdMobEngine();
		}



		private void HandleRemoteSettings() {
			DebugLogger.Log("remote settings :updated".InGreen());
			liveAds = RemoteSettings.GetBool("live_ads");
			noAds = RemoteSettings.GetBool("no_ads");
			UseAdsRemoteValue = !noAds;
		}

		private void _ForceAd(AdCallback callback) {
			if(adEngine.IsAdLoaded(AdType.VIDEO)) {
				Status = AdsStatus.AdPlaying;
				adEngine.ShowAd(AdType.VIDEO, callback);
			} else {
				callback.Invoke(AdStatus.ERROR);
			}
		}

		private void _ShowAd(LevelBalancing level, AdCallback callback) {
			if(adEngine.IsAdLoaded(AdType.VIDEO)) {
				Status = AdsStatus.AdPlaying;
				Events.OnAdStarted.Invoke(level);
				adEngine.ShowAd(AdType.VIDEO, callback);
			} else {
				callback.Invoke(AdStatus.ERROR);
			}
		}

		/// <summary>
		/// Editor defaults keep a newly added component from showing any ads.
		/// </summary>
		private void Reset() {
			noAds = true;
			liveAds = false;
		}

		// --------------------------
		// Internal API
		// --------------------------

		private void ShowAdIfRequired(LevelBalancing level, AdCallback callback) {
			// Remote ads off or a free level both report WATCHED, so the caller always continues
			// straight to play.
			if(!instance.UseAdsRemoteValue || IAPManager.IsLevelFree(level)) {
				DebugLogger.Log("Level is free");
				callback.Invoke(AdStatus.WATCHED);
			} else {
				// Event must be sent before the video is displayed
				DebugLogger.Log("Showing ad");
				TryShowAd(level, callback);
			}
		}

		/// <summary>
		/// Ad engine callbacks may arrive off the main thread; the caller's callback is held until
		/// Update runs here.
		/// </summary>
		private void TryCallback() {
			if(callbackWrapper != null && callbackWrapper.callFromMainThread) {
				CallbackWrapper wrapper = callbackWrapper;
				callbackWrapper = null;
				wrapper.Callback();
			}
		}

		private void TryLoadAd() {
			try {
				if (!adEngine.IsAdLoaded(AdType.VIDEO))
				{
					adEngine.PreloadAd(AdType.VIDEO);
				}
			} catch (System.Exception ex) {
				Debug.LogException(ex);
			}
		}

		private void TryShowAd(LevelBalancing level, AdCallback callback) {
			// Replaces any pending wrapper, so a result that has not been delivered yet is
			// dropped.
			callbackWrapper = new CallbackWrapper(level, callback);

			try {
				_ShowAd(level, callbackWrapper.Callback);
			} catch(System.Exception ex) {
				Debug.LogException(ex);
				// A throw while showing goes through the same path as an engine error, so the
				// caller still gets exactly one result.
				callbackWrapper.Callback(AdStatus.ERROR);
			}
		}

		/// <summary>
		/// Polling every frame keeps a video preloaded and delivers queued results on the main
		/// thread.
		/// </summary>
		private void Update() {
			TryLoadAd();
			TryCallback();
		}

		#region Nested Types
		public enum AdsStatus {
			NotUsingAds,
			AdPlaying,
			AdPlayed,
			PlayError
		}

		private class CallbackWrapper {
			public bool callFromMainThread;

			LevelBalancing level;
			AdCallback originalCallback;

			private AdStatus status;

			public CallbackWrapper(LevelBalancing level, AdCallback originalCallback) {
				this.level = level;
				this.originalCallback = originalCallback;
			}

			private CallbackWrapper(AdCallback originalCallback) {
				this.originalCallback = originalCallback;
			}

			public static CallbackWrapper ForceAdWrapper(AdCallback originalCallback) {
				return new CallbackWrapper(originalCallback);
			}

			/// <summary>
			/// Records the result, leaving status updates, events and the caller's callback to
			/// TryCallback on the main thread.
			/// </summary>
			public void Callback(AdStatus status) {
				this.status = status;
				callFromMainThread = true;
			}

			public void Callback() {
				switch (status) {
				case AdStatus.ERROR:
					Events.OnAdUnavailable.Invoke(level);
					Instance.Status = AdsStatus.PlayError;
					break;
				case AdStatus.SKIPPED:
					Events.OnAdSkipped.Invoke();
					Instance.Status = AdsStatus.NotUsingAds;
					break;
				case AdStatus.WATCHED:
					Events.OnAdWatched.Invoke();
					Instance.Status = AdsStatus.AdPlayed;
					break;
				default:
					// Any status other than the three handled ones throws here, so that
					// result is never delivered.
					throw new System.Exception("Unexpected AdStatis " + status);
				}
				originalCallback.Invoke(status);
			}
		}
		#endregion
	}
}
