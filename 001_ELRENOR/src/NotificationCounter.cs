/*
 * Stores a badge count, shows its number, and hides the badge with alpha 0 when the count is zero
 * or below.
 */
using UnityEngine;
using TMPro;

public class NotificationCounter : MonoBehaviour
{
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private TextMeshProUGUI countText; 
    public int Count { get; private set; }
    public void SetCountText(int count)
    {
        Count = count;
        canvasGroup.alpha = (count > 0) ? 1 : 0;
        countText.text = count.ToString();

    }
}
