using UnityEngine;

/// <summary>
/// Pull handle of a piece of luggage: pushed in while the luggage is put down, pulled out while a
/// customer rolls it.
/// </summary>
public class RetractableHandle : MonoBehaviour
{
    [SerializeField]
    private Transform handle;
    [SerializeField]
    private Vector3 retractedLocalPosition;

    private Vector3 extendedLocalPosition;
    private bool retracted;

    private void Awake()
    {
        if (handle)
        {
            extendedLocalPosition = handle.localPosition;
        }
    }

    public bool Retracted
    {
        get { return retracted; }
        set
        {
            retracted = value;
            if (handle)
            {
                handle.localPosition = retracted ? retractedLocalPosition : extendedLocalPosition;
            }
        }
    }
}
