/*
 * On Awake, pushes the serialized size onto this object's Scrollbar.
 */
using UnityEngine;

public class FakeScrollbar : MonoBehaviour
{
    [SerializeField] float size;

    void Awake()
    {
        transform.GetComponent<UnityEngine.UI.Scrollbar>().size = size;
    }
}
