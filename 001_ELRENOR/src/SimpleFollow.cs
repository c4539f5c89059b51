/*
 * Each frame, including in edit mode, moves this object to its anchor's world position. It follows
 * either fully or on one axis, with the other two axes taken from localPosOnLockedAxis. Then it
 * adds offset, rotated by the anchor's rotation when rotationOffset is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SimpleFollow : MonoBehaviour
{
    public Transform anchor;
    public Vector3 offset;
    [Tooltip("Should the offset be dependant on the anchor rotation ?")]
    public bool rotationOffset;

    public enum AxisFollow
    {
        All,
        X,
        Y,
        Z
    }

    public AxisFollow axisFollow;
    public Vector3 localPosOnLockedAxis;
    
    
    void Update()
    {
        // Without an anchor, the object is left where it is.
        if (anchor)
        {
            Vector3 pos = transform.localPosition;

            Vector3 anchorPos = anchor.position;
            switch (axisFollow)
            {
                case AxisFollow.All:
                    pos = anchor.position;
                    break;
                case AxisFollow.X:
                    pos.x = anchorPos.x;
                    // Locked axes take these stored values as world coordinates, because pos is
                    // finally assigned to transform.position.
                    pos.y = localPosOnLockedAxis.y;
                    pos.z = localPosOnLockedAxis.z;
                    break;
                case AxisFollow.Y:
                    pos.x = localPosOnLockedAxis.x;
                    pos.y = anchorPos.y;
                    pos.z = localPosOnLockedAxis.z;
                    break;
                case AxisFollow.Z:
                    pos.x = localPosOnLockedAxis.x;
                    pos.y = localPosOnLockedAxis.y;
                    pos.z = anchorPos.z;
                    break;
            }

            // Example: offset (0,1,0) with the anchor turned 90° about z becomes (-1,0,0). Without
            // rotationOffset it stays (0,1,0).
            pos += rotationOffset ? anchor.rotation * offset : offset;

            transform.position = pos;
        }
    }
}
