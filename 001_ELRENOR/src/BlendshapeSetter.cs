/*
 * Each LateUpdate copies slider i's value to the head's blend shape i; ResetBlendshapes zeroes the
 * sliders, and the next LateUpdate passes those zeros on to the head.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlendshapeSetter : MonoBehaviour
{
    public SkinnedMeshRenderer head;
    public Slider[] sliders;

    private void LateUpdate()
    {
        if (!head) return;

        for (int i = 0; i < sliders.Length; i++)
        {
            head.SetBlendShapeWeight(i, sliders[i].value);
        }
    }

    public void ResetBlendshapes()
    {
        for (int i = 0; i < sliders.Length; i++)
        {
            sliders[i].value = 0;
        }
    }
}
