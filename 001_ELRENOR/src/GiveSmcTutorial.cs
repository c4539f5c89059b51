/*
 * Grants smcScoreGiveAmount once per save. On enable, a stored flag below 1 triggers the award at
 * this position, and the flag is then set to 1.
 */
using UnityEngine;
using ELRENOR;
using PlayerPrefs = ELRENOR.PlayerData;

public class GiveSmcTutorial : MonoBehaviour
{
    private static string TutorialSmcPrefsKey = "Tutorial_smc_given_";

    [SerializeField]
    private int smcScoreGiveAmount;

    private void OnEnable()
    {

        // PlayerPrefs is aliased to PlayerData, so the flag lives in the game's save data rather
        // than Unity's PlayerPrefs.
        int isGivenAward = PlayerPrefs.LoadInt(TutorialSmcPrefsKey);
        if (isGivenAward < 1)
        {
            SmcManager.Instance.AnySMCScore(transform.position, smcScoreGiveAmount);
            PlayerPrefs.SaveInt(TutorialSmcPrefsKey, 1);
        }

        
    }

}
