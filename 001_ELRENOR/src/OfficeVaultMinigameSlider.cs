/*
 * Tracks how close the RectTransform's z angle is to the target from SetStepRotation while the
 * pointer is held, without rotating it. Each held frame it sets the proximity highlight's alpha
 * and the inBorder flag. After inBorder stays set for more than delayBeforeUnlock Update calls,
 * the hold is released and the counter is reset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


    public class OfficeVaultMinigameSlider : MonoBehaviour, IDragHandler, IDropHandler, IPointerDownHandler, IPointerUpHandler
    {
    [SerializeField]
    private float offset;
    [SerializeField]
    private RectTransform rt;
    [SerializeField]
    private float border;
    [SerializeField]
    private int delayBeforeUnlock = 5;

    private bool drag;
    private float rotationNeeded;
    private int currentTime;
    private Image proximityHighlight;
    private bool inBorder;

    void Update()
    {
        if (inBorder)
        {
            currentTime++;
            if (currentTime > delayBeforeUnlock)
            {
                currentTime = 0;
                drag = false;
                inBorder = false;
            }
        }

        if (!drag)
        {
            return;
        }

        float degree = Mathf.DeltaAngle(rt.localEulerAngles.z, rotationNeeded);

        // SetProximityHighlight must have been called before the first held frame; alpha runs from
        // 1 at border down to 0 at 45 degrees.
        proximityHighlight.color = new Color(proximityHighlight.color.r, proximityHighlight.color.g, proximityHighlight.color.b, 1 - Mathf.InverseLerp(border, 45, Mathf.Abs(degree)));

        inBorder = Mathf.Abs(degree) < border;
    }

    public void SetProximityHighlight(Image highlight)
    {
        proximityHighlight = highlight;
    }

    public void OnDrag(PointerEventData eventData)
    {
        drag = true;
    }

    public void OnDrop(PointerEventData eventData)
    {
        drag = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        drag = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        drag = false;
    }

    public void SetStepRotation(float rotation)
    {
        rotationNeeded = rotation + offset;
    }
}
