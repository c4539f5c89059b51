/*
 * Shows a tier sprite and, on request, fires the icon animator's "pulse" trigger; SMCMeter calls
 * both on each value update.
 */
using UnityEngine;
using UnityEngine.UI;

public class TierIcon : MonoBehaviour
{
    [SerializeField] private Animator iconAnimator;
    [SerializeField] private Image tierImage;

    public void Init(Sprite sprite)
    {
        tierImage.sprite = sprite;
    }

    public void AnimationFeedback()
    {
        iconAnimator.SetTrigger("pulse");
    }
}
