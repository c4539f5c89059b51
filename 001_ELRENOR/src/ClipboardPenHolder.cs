/*
 * Moves the pen to a world-space position and plays the animator state named for a long or a short
 * sign.
 */
using UnityEngine;

public class ClipboardPenHolder : MonoBehaviour
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private RectTransform rect;
    [SerializeField]
    private string longSignStateName;
    [SerializeField]
    private string shortSignStateName;

    public void ShowPointer(Vector3 pos, bool longSign)
    {
        rect.position = pos;
        animator.Play(longSign ? longSignStateName : shortSignStateName);
    }
}
