/*
 * On Start, assigns the desktop material to the Image on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaterialSwapper : MonoBehaviour
{
    [SerializeField] private Material mobileMaterial;
    [SerializeField] private Material desktopMaterial;

    void Start()
    {
        GetComponent<Image>().material = desktopMaterial;
    }
}
