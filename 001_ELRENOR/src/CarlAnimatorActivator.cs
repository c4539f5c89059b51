/*
 * Fires the animator's Show trigger when this object is enabled and Found when it is disabled.
 */
using UnityEngine;

public class CarlAnimatorActivator : MonoBehaviour
{
    [SerializeField] private Animator animator;
    private void OnEnable()
    {
        animator.SetTrigger("Show");
    }

    private void OnDisable()
    {
        animator.SetTrigger("Found");
    }
}
