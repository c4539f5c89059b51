/*
 * Chooses which ad unit ids the ad engine receives. IsLive is true only when AdsManager.UseLiveAds
 * is set and the build is not a debug build. In every other case the public getters fall back to
 * the debug interstitial and video ids.
 */
using PellaNo;
using UnityEngine;

public static class AdMobData
{
    const bool USE_LIVE_ADS = false;

    public static string GetInterstitialId()
    {
        if (IsLive())
        {
            return GetLiveInterstitialId();
        }

        return GetDebugInterstitialId();
    }

    private static bool IsLive()
    {
        if (AdsManager.UseLiveAds == false)
        {
            return false;
        }

        if (Debug.isDebugBuild)
        {
            return false;
        }

        return true;
    }

    public static string GetVideoId()
    {
        if (IsLive())
        {
            return GetLiveVideoId();
        }

        return GetDebugVideoId();
    }

    private static string GetDebugInterstitialId()
    {
        return null;
    }

    private static string GetLiveInterstitialId()
    {
        return null;
    }

    private static string GetDebugVideoId()
    {
        return null;
    }

    private static string GetLiveVideoId()
    {
        return null;
    }
}
