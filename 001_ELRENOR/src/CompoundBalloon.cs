/*
 * Shows a multi-step combination in a balloon: the left image holds the previous result, the right
 * image the current step's button, and the result image the new outcome. SetForStep must first run
 * with isFirstStep true, which links the animator's finished-state behaviours to this balloon and
 * plays a sound. Later steps and the final step reuse the sprite stored by the previous call and
 * fire animator triggers.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompoundBalloon : Balloon
{
    [SerializeField]
    protected Image leftImage = null;

    [SerializeField]
    protected Image rightImage = null;

    [SerializeField]
    protected Image resultImage = null;

    [SerializeField]
    protected Animator compoundAnimator = null;

    /// <summary>
    /// Carries each step's result into the next call's left image; null until the first SetForStep.
    /// </summary>
    protected Sprite currentStepSprite = null;

    public virtual void SetForStep(CompoundRecipe.Step theStep, bool isFirstStep)
    {
        if (isFirstStep)
        {
            leftImage.sprite = theStep.balloonSprite;

            CompoundFinishedState[] stateArray = compoundAnimator.GetBehaviours<CompoundFinishedState>();
            foreach (CompoundFinishedState state in stateArray)
                state.parentBalloon = this;

            ELRENOR.SFXSingletonPlayer.StaticPlay(ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.compoundPopsSFX, ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.compoundAMG);
        }
        else
        {
            // Moves the prior result left before currentStepSprite is overwritten below.
            leftImage.sprite = currentStepSprite;
            compoundAnimator.SetTrigger("MergeStep");
        }

        rightImage.sprite = theStep.button.GetSprite();
        currentStepSprite = theStep.balloonSprite;
        ChangeBalloonDisplayedSprite(currentStepSprite);
    }

    public override void ChangeBalloonDisplayedSprite(Sprite newSprite)
    {
        resultImage.sprite = newSprite;
    }

    public virtual void SetForFinalStep(CompoundRecipe.Step theStep)
    {
        leftImage.sprite = currentStepSprite;
        rightImage.sprite = theStep.button.GetSprite();
        // The final step leaves currentStepSprite unchanged.
        ChangeBalloonDisplayedSprite(theStep.balloonSprite);
        compoundAnimator.SetTrigger("MergeFinal");
    }

    public virtual void CloseBalloon()
    {
        // Uses the base balloon animator, not compoundAnimator.
        BalloonAnimator.SetTrigger("Close");
    }
}
