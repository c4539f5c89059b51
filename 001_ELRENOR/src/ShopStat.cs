/*
 * Stat bar with two overlaid fills: the current value and a preview. SetFillPreviewMaxedForOne
 * multiplies the current fill by a factor and records the direction. When the value rises, the
 * preview fill grows; when it falls, the current fill drops and the preview keeps the old value.
 * ApplyFillPreview then makes both show the new value and ResetFillPreview returns both to the old
 * one. Example: current 0.5 with a factor of 1.2 previews 0.6, and apply gives 0.6/0.6 while reset
 * gives 0.5/0.5. With a factor of 0.8, current becomes 0.4 and the preview stays 0.5.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopStat : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI valText;
    [SerializeField] private Image iconImage;
    [SerializeField] private Image progressFillCurrent;
    [SerializeField] private Image progressFillPreview;

    private const float MaxValue = 0.8f;
    /// <summary>
    /// Direction of the last preview. Apply and Reset branch on it, so they are only meaningful
    /// after SetFillPreviewMaxedForOne.
    /// </summary>
    private bool fillIncreasing;

    public string BonusName { get; private set; }

    /// <summary>
    /// Reads the current fill, which during a falling preview already shows the lowered value.
    /// </summary>
    public float Value { get { return progressFillCurrent.fillAmount; } }

    public void Init(string title, string val, Sprite icon, float fill)
    {
        BonusName = title;

        titleText.text = title;
        valText.text = val;
        iconImage.sprite = icon;

        SetFill(fill);
    }

    public void SetFill(float fill)
    {
        progressFillCurrent.fillAmount = progressFillPreview.fillAmount = fill;
    }

    public void SetFillCurrent(float fill)
    {
        progressFillCurrent.fillAmount = fill;
    }

    public void SetFillPreview(float fillPreview)
    {
        progressFillPreview.fillAmount = fillPreview;
    }

    public void ApplyFillPreview()
    {
        if (fillIncreasing)
        {
            SetFill(progressFillPreview.fillAmount);
        }
        else
        {
            SetFillPreview(progressFillCurrent.fillAmount);
        }
    }

    public void ResetFillPreview()
    {
        if (fillIncreasing)
        {
            SetFillPreview(progressFillCurrent.fillAmount);
        }
        else
        {
            SetFillCurrent(progressFillPreview.fillAmount);
        }
    }

    public void SetFillPreviewMaxedForOne(float increaseVal)
    {   
        float fillPreview = progressFillCurrent.fillAmount * increaseVal;
        fillIncreasing = fillPreview > progressFillCurrent.fillAmount;

        if (fillIncreasing)
        {
            SetFillPreview(fillPreview);
        }
        else
        {
            SetFillPreview(progressFillCurrent.fillAmount);
            SetFillCurrent(fillPreview);
        }
    }
}
