/*
 * A VFXUI variant exposing separate labels for a feedback message and a score.
 */
using TMPro;
using UnityEngine;

public class TextWithScoreFeedbackUI : VFXUI
{
    [SerializeField]
    public TextMeshProUGUI feedbackText;

    [SerializeField]
    public TextMeshProUGUI scoreText;
}
