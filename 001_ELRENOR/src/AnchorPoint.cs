/*
 * Holds one serialized anchor: a screen-plane offset from a base position and a facing direction,
 * plus screen, world and navmesh positions cached at runtime. Initialize must run first to fill
 * the caches through PlaneProj, and until then the position getters return zero. Changing
 * ScreenOffset later moves the cached screen position by the same shift and reprojects it through
 * PlaneProj.Instance.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class AnchorPoint
{
    /// <summary>
    /// Data saved under the field name "position" still loads into this field.
    /// </summary>
    [FormerlySerializedAs("position"),SerializeField]
    protected Vector2 screenOffset;

    // The direction of the reference in the screen plane
    [SerializeField] private Vector2 forward;


    public bool takenByLuggage;
    

    // Runtime computations
    protected Vector3? worldPos;
    protected Vector3? navMeshPos;
    protected Vector2? screenPos;

    public AnchorPoint() {
        screenOffset = Vector2.zero;
        forward = Vector2.down;
    }
    /// <summary>
    /// Copies only the serialized offset and direction, so the cached positions and takenByLuggage
    /// start unset.
    /// </summary>
    public AnchorPoint(AnchorPoint other) {
        screenOffset = other.screenOffset;
        forward = other.forward;
    }

    // The direction of the anchor point.
    public Vector3 WorldDirection => new Vector3(forward.x, 0, forward.y);
    public Vector2 ScreenDirection {
        get
        {
            // A zero direction is replaced by down and written back, so callers never receive a
            // zero vector.
            if (forward == Vector2.zero)
                forward = Vector2.down;
            return forward;
        }
        set => forward = value;
    }
    public Vector3 NavMeshDirection => new Vector3(forward.x, 0, forward.y);


    // The position (in the screen plane) offset of the reference
    public Vector2 ScreenOffset {
        get => screenOffset;
        set {
            // Example: changing the offset from (0,0) to (10,-5) moves a cached screen position of
            // (100,200) to (110,195). If nothing was cached yet, the nullable addition leaves it
            // null and nothing is reprojected.
            var shift = value - screenOffset;
            screenOffset = value;
            screenPos += shift;
            var pp = PlaneProj.Instance;
            if (screenPos.HasValue)
                worldPos = pp.ScreenToWorld(screenPos.Value);
            if (worldPos != null)
                navMeshPos = pp.WorldToNavmesh(worldPos.Value);
        }
    }

    // Takes Plane Projection into account to set the right position 
    public void Initialize(Vector2 baseScreenPosition, PlaneProj planeProj) {
        ScreenPosition = baseScreenPosition + screenOffset;
        WorldPosition = planeProj.ScreenToWorld(ScreenPosition);
        NavMeshPosition = planeProj.WorldToNavmesh(WorldPosition);
    }
    public Vector3 WorldPosition { 
        get => worldPos ?? Vector3.zero;
        protected set => worldPos = value;
    }
    public Vector3 NavMeshPosition {
        get => navMeshPos ?? Vector3.zero;
        protected set => navMeshPos = value;
    }
    public Vector2 ScreenPosition {
        get => screenPos ?? Vector3.zero;
        protected set => screenPos = value;
    }
}
