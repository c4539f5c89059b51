/*
 * Fills a three-part compound balloon as recipe steps arrive. Each SetForStep call advances a
 * private counter: the first call fills the left image, plays the pop sound and shows the first
 * plus sign, and the second fills the center image and shows the second plus sign. SetForFinalStep
 * puts the result sprite on the right and closes the balloon 0.1 later.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class BarCompoundBalloon : CompoundBalloon
{
    [SerializeField] private Image centerImage;
    [SerializeField] private GameObject plus1;
    [SerializeField] private GameObject plus2;

    /// <summary>
    /// Counts SetForStep calls on this instance; from the third call on no case matches and nothing
    /// changes.
    /// </summary>
    private int stepNumber = 0;

    public override void SetForStep(CompoundRecipe.Step theStep, bool isFirstStep)
    {
        ++stepNumber;
        switch (stepNumber)
        {
            case 1:
                leftImage.sprite = theStep.balloonSprite;
                foreach (var finishedState in compoundAnimator.GetBehaviours<CompoundFinishedState>())
                {
                    finishedState.parentBalloon = this;
                }
            
                SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.compoundPopsSFX, ScriptableObjectSingleton<GameParameters>.Instance.compoundAMG);
                    plus1.SetActive(true);
                break;
            case 2:
                centerImage.sprite = theStep.balloonSprite;
                plus2.SetActive(true);
                break;
        }
    }

    public override void SetForFinalStep(CompoundRecipe.Step theStep)
    {
        rightImage.sprite = theStep.button.GetSprite();
        CustomInvoke.Invoke(this, CloseBalloon, 0.1f);
    }
}
