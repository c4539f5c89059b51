/*
 * Every Update puts material skinIndex from each array on the head and body, so SetIndex shows
 * from the next frame; both arrays need skinIndex + 1 entries.
 */
using UnityEngine;

public class CustomerSkinSetter : MonoBehaviour
{
    public SkinnedMeshRenderer head, body;

    public Material[] headMaterials, bodyMaterials;

    [Range(0, 2)]
    public int skinIndex;

    void Update()
    {
        SetCustomerSkin();
    }

    void SetCustomerSkin()
    {
        if (head)
            head.sharedMaterial = headMaterials[skinIndex];

        if (body)
            body.sharedMaterial = bodyMaterials[skinIndex];
    }

    public void SetIndex(int index)
    {
        skinIndex = index;
    }
}
