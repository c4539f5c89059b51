/*
 * Service for lift rides with an inspector balloon sprite that SetBalloonSprite can replace. It is
 * allowed in every level and gives no mood gain when automatic, otherwise the global
 * self-treatment maximum.
 */
using ELRENOR;
using UnityEngine;

[CreateAssetMenu(fileName = "EAA_MVP_LOBBY_liftTreatment_test", menuName = "TEST LIFT TREATMENT")]
public class LiftTreatment : Service
{
    [SerializeField]
    Sprite balloonSprite;

    public override Sprite GetBalloonSprite()
    {
        return balloonSprite;
    }

    public override int GetMaxMoodGain()
    {
        return IsAutomatic ? 0 : ScriptableObjectSingleton<GameParameters>.Instance.maxMoodGainForSelfTreatment;
    }

    public override bool CanBeProvidedInLevel(LevelBalancing levelBalancing)
    {
        return true;
    }

    public void SetBalloonSprite(Sprite sprite)
    {
        balloonSprite = sprite;
    }
}
