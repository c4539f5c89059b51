/*
 * Keeps the door animator open while any collider is inside the trigger, tracking them in a list
 * so the doors close only after the last one leaves.
 */
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;

[RequireComponent(typeof(Collider))]
public class DoorsAnimator : ELRENORMono
{
    [SerializeField]
    private Animator animator;
    private List<Collider> colliders = new List<Collider>();

    #region MONO BEHAVIOUR
    private void OnTriggerEnter(Collider other)
    {
        colliders.Add(other);
        animator.SetBool("Open", true);
    }

    private void OnTriggerExit(Collider other)
    {
        colliders.Remove(other);
        if (colliders.Count <= 0)
        {
            animator.SetBool("Open", false);
        }
    }
    #endregion
}
