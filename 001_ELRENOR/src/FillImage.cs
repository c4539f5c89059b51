using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows progress on the Image on this object. When the Image type is Filled, Fill sets fillAmount.
/// For any other type it shrinks the RectTransform's sizeDelta along the longer axis of the size
/// recorded in Awake. Fill also places an optional tip marker at the edge of the fill and hides it
/// near either end. Awake must run before Fill, Size or FillRectTransform are used, because they
/// rely on the cached Image and starting size.
/// </summary>
[RequireComponent(typeof(Image))]
public class FillImage : MonoBehaviour
{
    [SerializeField] private RectTransform fillTip;
    [Tooltip("The parts of original filler (beginning and end) in which fillTip should be deactivated")]
    [SerializeField] private float fillTipVisibleMargins;

    private Image progressImage;
    private Vector2 initialSize;

    public RectTransform FillRectTransform
    {
        get
        {
            // Cached lazily from progressImage, which is set in Awake.
            if (!_fillRectTransform)
            {
                _fillRectTransform = progressImage.GetComponent<RectTransform>();
            }

            return _fillRectTransform;
        }
    }
    private RectTransform _fillRectTransform;

    public Vector2 Size
    {

        get
        {
            if (progressImage.type == Image.Type.Filled)
            {
                // For a Filled image, sizeDelta never changes, so this reports the visible part by
                // scaling the longer axis by fillAmount.
                return IsHorizontal()
                    ? new Vector2(FillRectTransform.sizeDelta.x * progressImage.fillAmount, FillRectTransform.sizeDelta.y)
                    : new Vector2(FillRectTransform.sizeDelta.x, FillRectTransform.sizeDelta.y * progressImage.fillAmount);
            }
            else
            {
                return FillRectTransform.sizeDelta;
            }
        }
    }

    private bool IsHorizontal()
    {
        // A square rect counts as vertical.
        return FillRectTransform.sizeDelta.x > FillRectTransform.sizeDelta.y;
    }

    private void Awake()
    {
        progressImage = GetComponent<Image>();
        // Recorded once, so a later change to the rect's size from outside is not used as the full
        // size.
        initialSize = FillRectTransform.sizeDelta;
    }

    public void Fill(float fillAmount)
    {
        // The axis is judged from the full size, as the filled size of a non-Filled image shrinks.
        bool horizontal = initialSize.x > initialSize.y;
        if (progressImage.type == Image.Type.Filled)
        {
            progressImage.fillAmount = fillAmount;
        }
        else
        {
            FillRectTransform.sizeDelta = horizontal
                ? new Vector2(initialSize.x * fillAmount, initialSize.y)
                : new Vector2(initialSize.x, initialSize.y * fillAmount);
        }

        if (fillTip != null)
        {
            float size = horizontal ? initialSize.x : initialSize.y;
            float sizeDelta = size * fillAmount;
            // With a full size of 400, margins of 20 and fillAmount 0.03, the fill is 12, so the
            // tip hides. At 0.5 the fill is 200 and the tip shows. At 0.97 the fill is 388, which
            // is above 380, so the tip hides.
            bool hideFillTip = sizeDelta < fillTipVisibleMargins || sizeDelta > size - fillTipVisibleMargins;

            fillTip.gameObject.SetActive(!hideFillTip);

            // The tip is offset from its anchor by the filled length on the fill axis, with the
            // other coordinate at 0.
            fillTip.anchoredPosition = horizontal ? new Vector2(size * fillAmount, 0f) : new Vector2(0, size * fillAmount);
        }
    }

    /// <summary>
    /// Set the size and position to match the parent
    /// </summary>
    public void SetAndStretchToParentSize(RectTransform _mRect, RectTransform _parent)
    {
        // With anchors spanning the parent, centred pivot and zero sizeDelta and position, the
        // rect fills the parent exactly. SetParent with false keeps these local values unchanged.
        _mRect.anchoredPosition = Vector2.zero;
        _mRect.anchorMin = new Vector2(0, 0);
        _mRect.anchorMax = new Vector2(1, 1);
        _mRect.pivot = new Vector2(0.5f, 0.5f);
        _mRect.sizeDelta = Vector2.zero;
        _mRect.transform.SetParent(_parent, false);
    }
}
