/*
 * Fits text into a set number of lines by widening a source text instead of shrinking it. Then the
 * text and resulting size are copied to a destination text.
 */
using UnityEngine;
using TMPro;

public class TextLineLimitFitter : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI sourceText, destinationText;
    [SerializeField]
    private int lines = 2;

    private const int MaxWidenSteps = 100;
    
    public void SetText(string text)
    {
        var sourceRect = sourceText.GetComponent<RectTransform>();
        var destinationRect = destinationText.GetComponent<RectTransform>();

        sourceText.text = text;
        sourceText.ForceMeshUpdate();
        int widenSteps = 0;
        // Widens by 100 units per pass, at most 100 passes, so up to 10000 units are added. The
        // width is never reduced, so it carries over between SetText calls.
        while (sourceText.textInfo.lineCount > lines && widenSteps++ < MaxWidenSteps)
        {
            sourceRect.sizeDelta = new Vector2(sourceRect.sizeDelta.x + 100, sourceRect.sizeDelta.y);
            sourceText.ForceMeshUpdate();
        }
        destinationText.text = text;
        destinationRect.sizeDelta = sourceRect.sizeDelta;
    }
    
}
