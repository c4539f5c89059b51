/*
 * Overlay with a rectangular hole, built from four side panels placed around the pinHole rect.
 * Awake records the hole's default size, and the shorter Init overloads fall back to the hole's
 * current position and that default size. Each panel's outer edges are pushed far out with fixed
 * ±1920/±1080 offsets. Their inner edges are set from half the parent's size plus the hole's
 * offsets.
 */
using UnityEngine;

public class SpotHighlight : MonoBehaviour
{
    [SerializeField] RectTransform leftSide;
    [SerializeField] RectTransform upSide;
    [SerializeField] RectTransform rightSide;
    [SerializeField] RectTransform downSide;
    [SerializeField] RectTransform pinHole;

    Vector2 pinHoleDefaultSize;
    const float fadeOutTime = 0.3f;

    void Awake()
    {
        // Must run before an Init overload that relies on the default size.
        pinHoleDefaultSize = pinHole.sizeDelta;
    }

    public void Init()
    {
        Init(pinHole.anchoredPosition);
    }

    public void Init(Vector2 pinHolePosition)
    {
        Init(pinHolePosition, pinHoleDefaultSize);
    }

    public void Init(Vector2 pinHolePosition, Vector2 pinHoleSize)
    {
        pinHole.sizeDelta = pinHoleSize;
        pinHole.anchoredPosition = pinHolePosition;
        // The parent must have a RectTransform; its rect size is read twice here.
        Vector2 parentSize = new Vector2(transform.parent.GetComponent<RectTransform>().rect.width, transform.parent.GetComponent<RectTransform>().rect.height);

        leftSide.offsetMin = new Vector2(-1920, -1080);
        // Example: a parent 1000 wide and a hole with offsetMin.x of -100 put the left panel's
        // right edge offset at 500 - 100 = 400.
        leftSide.offsetMax = new Vector2(parentSize.x / 2 + pinHole.offsetMin.x, 1080);

        upSide.offsetMax = new Vector2(1920, 1080);
        upSide.offsetMin = new Vector2(-1920, -(parentSize.y / 2 - pinHole.offsetMax.y));

        rightSide.offsetMax = new Vector2(1920, 1080);
        rightSide.offsetMin = new Vector2(-(parentSize.x / 2 - pinHole.offsetMax.x), -1080);

        downSide.offsetMin = new Vector2(-1920, -1080);
        downSide.offsetMax = new Vector2(1920, parentSize.y / 2 + pinHole.offsetMin.y);
    }

    public void FadeOut(float delay = 0f)
    {
        var canvasGroup = GetComponent<CanvasGroup>();

        if (canvasGroup == null)
        {
            // Without a CanvasGroup the overlay is deactivated at once and the delay is ignored.
            gameObject.SetActive(false);
        }
        else
        {
            // With a CanvasGroup only the alpha fades to 0 over 0.3 seconds after the delay; the
            // object stays active.
            LeanTween.alphaCanvas(canvasGroup, 0f, fadeOutTime)
                .setDelay(delay);
        }
    }
}
