/*
 * Each enable starts a coroutine that runs HeartsForTutorialPopup times. Each pass flies a heart
 * from this object to the score, adds ScorePerCleanStation and waits oneHeartCheckoutDuration
 * milliseconds, so 3 hearts at 10 points add 30.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

public class GiveScoreTutorial : MonoBehaviour
{
    private void OnEnable()
    {
        StartCoroutine(ScoreHearts());
    }

    private IEnumerator ScoreHearts()
    {
        for (int i = 0; i < ScriptableObjectSingleton<GameParameters>.Instance.HeartsForTutorialPopup; i++)
        {
            Singleton<VFXManager>.Instance.PopHeartFromPositionToScore(false, transform.localPosition);
            AutoSingleton<ScoreSystem>.Instance.IncreaseScore(ScriptableObjectSingleton<GameParameters>.Instance.ScorePerCleanStation);
            yield return new WaitForMilliseconds(ScriptableObjectSingleton<GameParameters>.Instance.oneHeartCheckoutDuration);
        }
    }
}
