/*
 * Challenge result popup that, after the base setup, gives the player one diamond for each star
 * earned beyond the previous best.
 */
using UnityEngine.UI;
using ELRENOR;
using UnityEngine;
using TMPro;

public class EndOfChallengePopup : ResultScreenPopup
{
    public override void Initialize()
    {
        base.Initialize();        
        // Three stars now against an inherited bestPreviousStars of 1 awards 2 diamonds.
        GiveDiamondToPlayerPerStar(AutoSingleton<ScoreSystem>.Instance.GetStarsReached() - bestPreviousStars);
    }

    protected void GiveDiamondToPlayerPerStar(int nbStars)
    {
        // A difference of zero or less awards nothing.
        if (nbStars < 1)
        {
            return;
        }
        int diamonds = PlayerData.LoadInt("PlayerDiamonds", 0);
        int gainedDiamonds = nbStars;
        PlayerData.SaveInt("PlayerDiamonds", diamonds + gainedDiamonds);
    }
}
