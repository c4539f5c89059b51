/*
 * A product request whose balloon sprite is stored and returned as is, which can be provided in
 * every level, and whose maximum mood gain is zero when IsAutomatic is set and otherwise the
 * game-wide self-treatment value.
 */
using UnityEngine;
using ELRENOR;

public class BarCustomCheckout : ProductRequest
{
    public bool IsBlueDrink;
    public TimedAnimation AdditionalCustomerAnimation;
    public override Sprite GetBalloonSprite()
    {
            return BalloonSprite;
    }

    public override int GetMaxMoodGain()
    {
        return IsAutomatic ? 0 : ScriptableObjectSingleton<GameParameters>.Instance.maxMoodGainForSelfTreatment;
    }

    public override bool CanBeProvidedInLevel(LevelBalancing levelBalancing)
    {
        return true;
    }

    public override void SetBalloonSprite(Sprite sprite)
    {
        BalloonSprite = sprite;
    }
}
