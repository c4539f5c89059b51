/*
 * Drives a secondary camera and the amber character shown at the end of a shift: it toggles them
 * together and sends step and finish triggers to the animator. Because of ExecuteInEditMode,
 * OnEnable hides them in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EndOfShiftCamera : MonoBehaviour
{
    public Camera selfCamera;
    public Camera mainCamera;
    public Animator animator;
    public GameObject amber;

    private void OnEnable()
    {
        ShowAmber(false);
    }

    void SetOrthographicSize()
    {
        if (!selfCamera || !mainCamera) return;
        selfCamera.orthographicSize = mainCamera.orthographicSize / 2;
    }

    public void ShowAmber(bool show)
    {
        selfCamera.enabled = show;
        amber.SetActive(show);
        animator.gameObject.SetActive(show);
    }

    public void ShowCamera(bool show)
    {
        selfCamera.enabled = show;
    }

    public void SetStep(int step)
    {
        // Only steps 1 to 3 are accepted, which build the triggers "step1" to "step3"; any other
        // value logs a warning and sends no trigger.
        if (step < 1 || step > 3)
        {
            Debug.LogWarning("EndOfShift_Amber animator step index is out of range. Set one between 1 and 3 (inclusive).");
            return;
        }

        // Relies on the animator defining triggers with exactly these names.
        animator.SetTrigger("step" + step);
    }

    public void Finish()
    {
        animator.SetTrigger("finish");
    }
}
