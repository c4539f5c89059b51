/*
 * Base for UI effects: Init points every VFXAnimationState on this object's Animator back to this
 * effect before the base init runs, and DestroyVFXAndCanvas removes the effect together with its
 * parentCanvas.
 */
using System.Collections;
using UnityEngine;
using ELRENOR;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System.Collections.Generic;

public class VFXUI : ELRENORMono
{
    [HideInInspector]
    public Canvas parentCanvas;

    public override IEnumerator Init()
    {
        Animator animator = GetComponent<Animator>();
        foreach (VFXAnimationState state in animator.GetBehaviours<VFXAnimationState>())
        {
            state.parentVFX = this;
        }
        yield return base.Init();
    }
    public void DestroyVFXAndCanvas()
    {
        Destroy(gameObject);
        Destroy(parentCanvas.gameObject);
    }
}
