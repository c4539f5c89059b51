/*
 * Cheat entries for trying ads: one forces an ad, the other shows the current level's ad, and both
 * only log the resulting AdStatus in red.
 */
using PellaNo;
using ELRENOR;
using UnityEngine;

public class AdTester
{
    [CheatFunction(CheatCategory.Global)]
    public static void ForceAd()
    {
        AdsManager.ForceAd(AdCallback);
    }

    [CheatFunction(CheatCategory.Global)]
    public static void ShowCurrentLevelVideoAd()
    {
        AdsManager.ShowAd (LevelScheduler.Instance.CurrentLevel, AdCallback);
    }

    private static void AdCallback(AdStatus status)
    {
        Debug.Log(status.ToString().InRed());
    }
}
