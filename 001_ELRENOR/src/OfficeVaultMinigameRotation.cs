/*
 * A draggable dial knob that is held while the pointer is down or dragging. Each frame while it is
 * held, the knob points its up axis at the first touch, measures the signed angle to the target
 * set by SetStepRotation, and fades the proximity highlight in as that gap closes. Once the gap is
 * inside border, it counts frames and, after more than delayBeforeUnlock of them, releases the
 * drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public class OfficeVaultMinigameRotation : MonoBehaviour, IDragHandler, IDropHandler, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private float offset;
    [SerializeField]
    private RectTransform rt;
    [SerializeField]
    private float border;
    /// <summary>
    /// Counted in Update calls, not seconds.
    /// </summary>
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

        // Reads touch 0, so a touch must be active whenever drag is set.
        Vector3 mp = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
        Vector2 mp2D = mp;
        Vector2 dir = (mp2D - (Vector2)rt.transform.position).normalized;
        rt.transform.up = dir;

        float degree  = Mathf.DeltaAngle(rt.localEulerAngles.z, rotationNeeded);

        // Alpha is 1 within border and 0 from 45 degrees on; with border 5, a 25 degree gap gives
        // an InverseLerp of 0.5 and an alpha of 0.5.
        proximityHighlight.color = new Color(proximityHighlight.color.r, proximityHighlight.color.g, proximityHighlight.color.b, 1-Mathf.InverseLerp(border, 45, Mathf.Abs(degree)));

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
        // With rotation 90 and offset -10, the knob must reach 80 degrees.
        rotationNeeded = rotation + offset;
    }
}
