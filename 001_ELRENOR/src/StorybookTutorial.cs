/*
 * Shows reward balloons one at a time, one per SequenceSnapgramTutorialShow call. CloseTutor
 * closes them all, but only when the main screen's Snapgram tutorial flag is set.
 */
using UnityEngine;
using ELRENOR;

public class StorybookTutorial : MonoBehaviour
{
    [SerializeField] private UITutorialBalloon[] rewardBalloon;
    [SerializeField] private TextLocalizer likesRemainingTextLocalizer;
    int index;
    public void SetLikesRemainig(int likesRemaining)
    {
        likesRemainingTextLocalizer.LocalizeValue = likesRemaining;
    }

    public void SequenceSnapgramTutorialShow()
    {
        if (index < rewardBalloon.Length)
            rewardBalloon[index].Init();
        // Advances even past the array end, so extra calls show nothing.
        ++index;
    }

    public void CloseTutor()
    {
        if (! MainScreenController.Instance.IsSnapgramTutor) return;
        foreach (var t in rewardBalloon)
        {
            t.Close();
            MainScreenController.Instance.IsSnapgramTutor = false;
        }
    }
}
