/*
 * Enables the assigned Animator when the component starts.
 */
using UnityEngine;
using UnityEngine.UI;
using ELRENOR;

public class StartAnimator : MonoBehaviour
{
    [SerializeField] private Animator animator;

    private void Start()
    {
        animator.enabled = true;
    }
}
