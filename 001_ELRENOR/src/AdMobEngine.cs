/*
 * Drives Google Mobile Ads interstitial and rewarded ads behind IAdEngine. The two unit ids are
 * read once in the constructor, and every public call first checks them and throws if either is
 * null or empty. A caller preloads with PreloadAd, polls IsAdLoaded, then calls ShowAd, which
 * stores one callback, hooks the result events and shows the ad. Each result handler unhooks and
 * drops its ad before reporting an AdStatus to the stored callback, and since only the latest
 * ShowAd callback is kept, overlapping shows report to the newest caller.
 */
using PellaNo;
using GoogleMobileAds.Api;
using ELRENOR;
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class AdMobEngine : IAdEngine
{
	/// <summary>
	/// Set by each ShowAd and invoked by every result handler; it is not cleared after a result is
	/// reported.
	/// </summary>
	private AdCallback currentCallback;
	private InterstitialAd interstitialAd;
	private string interstitialId;
	/// <summary>
	/// True while a rewarded ad load is in flight, so repeated PreloadAd calls do not start a
	/// second load.
	/// </summary>
	private bool isVideoLoading;
	private RewardedAd videoAd;
	private string videoId;

	public AdMobEngine()
	{
		interstitialId = AdMobData.GetInterstitialId();
		videoId = AdMobData.GetVideoId();

        CheckAdIds();
	}

    public bool IsAdLoaded(AdType type)
    {
        CheckAdIds();

        switch (type)
        {
            case AdType.INTERSTITIAL:
                return IsInterstitialAdReady();

            case AdType.VIDEO:
                return IsVideoAdReady();

            default:
                throw new Exception("Unexpected AdType " + type);
        }
    }

    public void PreloadAd(AdType type)
    {
        CheckAdIds();

        // An ad that is already loaded is kept rather than replaced by a fresh request.
        if(IsAdLoaded(type))
        {
            return;
        }

        switch (type)
        {
            case AdType.INTERSTITIAL:
                interstitialAd = new InterstitialAd(interstitialId);
                AdRequest request = new AdRequest.Builder().Build();
                interstitialAd.LoadAd(request);
                break;

            case AdType.VIDEO:
                if(!isVideoLoading)
                {
                    isVideoLoading = true;
                    // Unhooks and drops the previous rewarded ad so its events can no longer reach
                    // this engine before the new one is created.
                    DisposeVideoAd();

                    videoAd = new RewardedAd(videoId);
                    request = new AdRequest.Builder().Build();
                    
                    // Only the load events are hooked here; the result events are added in
                    // TryShowVideoAd just before Show.
                    videoAd.OnAdFailedToLoad += OnVideoLoadFailed;
                    videoAd.OnAdLoaded += OnVideoLoaded;
                    videoAd.LoadAd(request);
                }
                
                break;

            default:
                throw new Exception("Unexpected AdType " + type);
        }
    }

    public void ShowAd(AdType type, AdCallback callback)
    {
        CheckAdIds();

        this.currentCallback = callback;

        // Types other than the two handled here fall through without showing anything or calling
        // back.
        switch (type)
        {
            case AdType.INTERSTITIAL:
                TryShowInterstitialAd();
                break;

            case AdType.VIDEO:
                TryShowVideoAd();
                break;
        }
    }

    private void CheckAdIds()
    {
        if(string.IsNullOrEmpty(interstitialId) || string.IsNullOrEmpty(videoId))
        {
            throw new Exception("Unexpected platform!");
        }
    }

    private void DisposeInterstitial()
    {
        if (interstitialAd != null)
        {
            // Removes the handlers added in TryShowInterstitialAd, so a later event from this ad
            // cannot report a second status.
            interstitialAd.OnAdClosed -= OnInterstitialSkipped;
            interstitialAd.OnAdFailedToLoad -= OnInterstitialFailed;
            interstitialAd.OnAdLeavingApplication -= OnInterstitialWatched;
        }
        interstitialAd = null;
    }

	private void DisposeVideoAd()
	{
		if (videoAd != null)
		{
			isVideoLoading = false;

			this.videoAd.OnAdFailedToLoad -= OnVideoLoadFailed;
			this.videoAd.OnAdLoaded -= OnVideoLoaded;

			// Unhooking OnVideoSkipped here means that when the ad closes after OnUserEarnedReward
			// has already reported WATCHED, no SKIPPED follows.
			this.videoAd.OnAdClosed -= OnVideoSkipped;
			this.videoAd.OnAdFailedToLoad -= OnVideoFailed;
			this.videoAd.OnAdFailedToShow -= OnVideoFailed;
			this.videoAd.OnUserEarnedReward -= OnVideoWatched;
			videoAd = null;
		}
	}

    private bool IsInterstitialAdReady()
    {
        return interstitialAd != null && interstitialAd.IsLoaded();
    }

    private bool IsVideoAdReady()
    {
        return videoAd != null && videoAd.IsLoaded();
    }

    private void OnInterstitialFailed(object sender, AdFailedToLoadEventArgs e)
    {
        DisposeInterstitial();
        currentCallback(AdStatus.ERROR);
    }

    private void OnInterstitialSkipped(object sender, EventArgs e)
    {
        DisposeInterstitial();
        currentCallback(AdStatus.SKIPPED);
    }

    private void OnInterstitialWatched(object sender, EventArgs e)
    {
        DisposeInterstitial();
        currentCallback(AdStatus.WATCHED);
    }

    private void OnVideoFailed(object sender, AdErrorEventArgs e)
    {
        DisposeVideoAd();
        currentCallback(AdStatus.ERROR);
    }

    private void OnVideoLoaded(object sender, EventArgs e)
    {
        isVideoLoading = false;
        Debug.Log(StringExtensions.InGreen("Video ad preloaded"));
    }

    private void OnVideoLoadFailed(object sender, AdErrorEventArgs e)
    {
        isVideoLoading = false;
        Debug.Log(StringExtensions.InRed("Video ad failed"));
    }


    private void OnVideoSkipped(object sender, EventArgs e)
    {
        DisposeVideoAd();
        currentCallback(AdStatus.SKIPPED);
    }

    private void OnVideoWatched(object sender, Reward e)
    {
        DisposeVideoAd();
        currentCallback(AdStatus.WATCHED);
    }

	private void TryShowInterstitialAd()
	{
		if (IsInterstitialAdReady())
		{
			// Closing reports SKIPPED, leaving the application reports WATCHED and a load failure
			// reports ERROR.
			interstitialAd.OnAdClosed += OnInterstitialSkipped;
			interstitialAd.OnAdFailedToLoad += OnInterstitialFailed;
			interstitialAd.OnAdLeavingApplication += OnInterstitialWatched;
			interstitialAd.Show();
		}
		else
		{
			// Callers are expected to check IsAdLoaded first; showing an unloaded ad throws
			// instead of calling back.
			throw new Exception("Interstitial ad not ready!");
		}
	}

	private void TryShowVideoAd()
	{
		if (IsVideoAdReady())
		{
			videoAd.OnAdClosed += OnVideoSkipped;
			videoAd.OnAdFailedToLoad += OnVideoFailed;
			videoAd.OnAdFailedToShow += OnVideoFailed;
			// Earning the reward reports WATCHED, while closing without it reports SKIPPED.
			videoAd.OnUserEarnedReward += OnVideoWatched;

			videoAd.Show();
		}
		else
		{
			throw new Exception("Video ad not ready!");
		}
	}
}
