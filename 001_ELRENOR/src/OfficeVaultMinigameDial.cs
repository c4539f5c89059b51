/*
 * Holds the vault dial graphic. Start subscribes RotateDial to the slider's progress events, and
 * RotateTo, which the window calls after each correct key, tweens the dial's z angle to an
 * absolute value over 0.3 seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public class OfficeVaultMinigameDial : MonoBehaviour
{
    [SerializeField]
    private RectTransform rt;
    [SerializeField]
    private MinigameSlider slider;

    private int currentTime;

    public Vector3 SliderPosition => slider.transform.position;

    void Start()
    {
        slider.OnProgressChange += RotateDial;
    }

    private void RotateDial(float value)
    {

    }

    public void SetProximityHighlight(Image highlight)
    {
    }

    public void SetStepRotation(float rotation)
    {

    }

    public void RotateTo(float angle)
    {
       LeanTween.rotateZ(rt.gameObject, angle, 0.3f);
    }

}
