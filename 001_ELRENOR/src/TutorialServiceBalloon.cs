/*
 * Dialog balloon that shows a service sprite, can tint a set of images with one color, and has
 * text setting and fitting turned off.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class TutorialServiceBalloon : DialogBalloon
{
    [SerializeField] private Image serviceImage;

    [SerializeField] private Button closeButton;

    [SerializeField] private List<Image> colorImages;

    /// <summary>
    /// Empty overrides, so text setting and fitting do nothing on this balloon.
    /// </summary>
    public override void SetText(string text)
    {
    }


    public override void FitToText()
    {
    }

    public override void ChangeBalloonDisplayedSprite(Sprite newSprite)
    {
        serviceImage.sprite = newSprite;
    }

    public void OnClick()
    {
        Debug.LogErrorFormat("OnClick {0}", gameObject);
    }

    public void Dye(Color color)
    {
        // Applies the same color to every image in colorImages.
        foreach (var colorImage in colorImages)
        {
            colorImage.color = color;
        }
    }

    public override void Close(bool isForced = false)
    {
        // Only forced closes reach the base; unforced ones are ignored.
        if (isForced)
        {
            base.Close(isForced);
        }
    }
}
