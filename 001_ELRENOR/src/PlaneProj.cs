using System;
using ELRENOR;

using UnityEngine;

// In the scene, we have :
// - front background
// - hero and other characters
// - back background
// 
// Traditionally the planes are distincts and are distant along z axis, which allows the depth feeling 
// and easy pickup of front object. The problem it that each plane left and right limits are different to be kept 
// relevant. So under scaling this ends up with distance between foreground and background objects.
// 
// With PrimalBall we want to keep a unified ratio possitional difference along screen height. 
// The way to do that is to have shortened z axis, and to "raise" the objects in z depending on their y.

// The problem with pickable intersections is resolved via raycast hits with sorting.

// This mechanism means that all objects on all layers are raised in the plane along the y axis. However,
// we want some elements like for example the top of the trees to stop after being "raised". Thus the
// Height parameter of each plane allow to tweak the "elevation rate" of each of them independently.

/// relocate world object along Z axis depending on their Y position in the world

// we have 2 directions :

// z/n/d   y/s/h



[RequireComponent(typeof(Camera))]
public class PlaneProj : Singleton<PlaneProj>
{
    public float    Depth              = 11.0f;   //!< back of the world volume // used by TargetPositionG for ramdom destiniation
    public float    CameraMargin       = 3f;      //!< margin beyond z=0 for z-sorting // because objects can be behind the camera
    public float    Height             = 0f;       //!< height of the world volume    // relative the screen height (* 1.0)
    public float    sortingOrderFactor = 10f;     //!< factor from depth to sorting order

    [SerializeField]
    [HideInInspector]
    public double checksum;

    private Vector2 screenSize;//!< Screen size

    Camera cam;
    
    /// <summary>
    /// Caches the Camera on first use; Unity's overloaded bool check makes it fetch the component
    /// again after the cached one is destroyed.
    /// </summary>
    private Camera myCamera              //!< Auto-detecting access to camera
    {
        get
        {
            return cam ? cam : cam = GetComponent<Camera>();
        }
    }

    private void OnEnable()
    {
        Setup();
    }

    public void Setup()
    {
        ComputeOrthographicSize();
        // Depth is derived from the camera. A camera at z = -14 with CameraMargin 3 gives Depth
        // 11, so projected z runs from -5.5 to 5.5 as y goes from 0 to Height.
        Depth  = -transform.position.z - CameraMargin;
        myCamera.farClipPlane  = 60f;
        // A negative near plane keeps objects up to 20 units behind this orthographic camera
        // drawn.
        myCamera.nearClipPlane = -20f;
        // Height starts at 0, and Z divides by it, so Setup must run before any projection.
        Height = 12;
    }

    public static Camera GetMainCamera()
    {
        return Instance ? Instance.myCamera : Camera.main;
    }
    
    /// Computes the orthographic size according to the height and aspect ratio
    private void ComputeOrthographicSize()
    {
        if( myCamera && myCamera.orthographic )
        {
            // Stores half extents: orthographicSize is half the view height, and multiplying it by
            // aspect gives half the width.
            screenSize = new Vector2 (myCamera.orthographicSize * myCamera.aspect, myCamera.orthographicSize);
        }
        else
        {
            Debug.LogError (name + " should have an orthographic camera");
        }
    }

    /// Converts the world Y position of an object to its shifted position so that the object raises with back planes
    /// the more to the back it is
    public float Y (float z)
    {
        // Inverse of Z. With Depth 11 and Height 12, z = 0 gives y = 6 and z = -5.5 gives y = 0.
        return Height * (z/Depth + 0.5f);
    }

    public float Z (float y)
    {
        // Mid-height maps to z = 0, and higher y goes further back. With Depth 11 and Height 12, y
        // = 12 gives z = 5.5.
        return Depth * (y/Height - 0.5f);
    }

    /// project a point from screen to world space
    public Vector3 ScreenToWorld (Vector2 screenPos)
    {
        return new Vector3 (screenPos.x, screenPos.y, Z(screenPos.y));
    }

    /// project a point from world space to screen
    public Vector2 WorldToScreen (Vector3 worldPosition)
    {
        return new Vector2(worldPosition.x, worldPosition.y);
    }

    /// project a point from world space to navmesh
    public Vector3 WorldToNavmesh (Vector3 worldPosition)
    {
        // Flattens the point onto the floor plane y = -Height/2 while z keeps the depth;
        // NavmeshToWorld rebuilds y from that z.
        return new Vector3 (worldPosition.x, -Height * 0.5f, worldPosition.z);
    }

    /// project a point from navmesh space to world
    public Vector3 NavmeshToWorld (Vector3 navmeshPosition)
    {
        return new Vector3 (navmeshPosition.x, Y(navmeshPosition.z), navmeshPosition.z);
    }

    /// project a point from screen to navmesh
    public Vector3 ScreenToNavmesh (Vector2 screenPosition)
    {
        return WorldToNavmesh (ScreenToWorld (screenPosition));
    }

    /// project a point from navmesh to screen
    public Vector3 NavmeshToScreen (Vector3 navmeshPosition)
    {
        return WorldToScreen (NavmeshToWorld(navmeshPosition));
    }

    /// project a point from world to rect
    public Vector2 WorldToRect (Vector3 worldPosition, RectTransform canvas)
    {
        Vector2 v = myCamera.WorldToViewportPoint (worldPosition);
        // Viewport 0..1 is shifted to a canvas with its origin at the centre: viewport 0.5 gives
        // 0, and viewport 1 gives half the canvas size.
        return new Vector2 (v.x * canvas.sizeDelta.x - canvas.sizeDelta.x * 0.5f, v.y * canvas.sizeDelta.y - canvas.sizeDelta.y * 0.5f);
    }

    private int SetPosition(Transform transform)
    {
        // The Vector3 to Vector2 conversion drops the old z, so calling this again gives the same
        // result.
        Vector3 v = ScreenToWorld(transform.position);

        transform.position = v;
        return GetSortingOrder(v.z);
    }

    public int GetSortingOrder(float posZ)
    {
        // Nearer objects (lower z) get higher orders and draw on top: z = -5.5 gives 55, z = 2.34
        // gives -23. The cast truncates toward zero, so any z within ±0.1 gives 0.
        return -(int)(posZ * sortingOrderFactor);
    }

    public void SetAllPositions()
    {
        if (!GameParameters.HasAsset)
        {
            return;
        }

        // Refreshes Depth and Height before any object is moved.
        Setup();

        for(int i = 0; i < behaviourActions.Length; i++)
        {
            behaviourActions[i].Clear();
            behaviourActions[i].Execute(this);
        }
    }
    

    public delegate Vector3 ProjectDelegate (Vector3 v);

    /// <summary>
    /// Static, so each action is shared by every PlaneProj; its object cache is searched afresh
    /// on each SetAllPositions call.
    /// </summary>
    static readonly BaseAction[] behaviourActions = new BaseAction[]
    {
        new SpriteRendererAction(),
        new CanvasAction(),
        new CinematicWaypointAction(),
        new PlaneAnchorAction()
    };

    class CanvasAction : BehaviourAction<Canvas>
    {
        protected override void Action(Canvas canvas)
        {            
            canvas.sortingOrder = planeProj.SetPosition(canvas.transform);
        }
    }

    #region struct_&_class
    #region BehaviourActionStructs

    abstract class BaseAction
    {
        protected PlaneProj planeProj;
        public abstract void Execute(PlaneProj planeProj);
        public abstract void Clear();
    }

    abstract class BehaviourAction<T> : BaseAction
        where T : Component
    {
        T[] allObjects;

        protected abstract void Action(T mono);

        public override void Clear()
        {
            allObjects = null;
        }

        public override void Execute(PlaneProj planeProj)
        {
            this.planeProj = planeProj;
            // At most two passes. If the first finds a destroyed entry in the cache, it clears it;
            // the second then searches afresh and gives up if that result also holds one.
            int searchTry = 2;
            while(--searchTry >= 0)
            {
                // FindObjectsOfTypeAll also returns inactive objects and prefab assets.
                allObjects = allObjects ?? Resources.FindObjectsOfTypeAll<T>();
                bool wassomethingWRong = false;
                for(int objectIndex = allObjects.Length; --objectIndex >= 0;)
                {
                    if(!allObjects[objectIndex])
                    {
                        wassomethingWRong = true;
                        if(searchTry == 1)
                        {
                            Clear();
                            break;
                        }
                        else
                        {
                            Debug.LogError("Null object in " + typeof(T).Name + " cache. that's second try... something is rotten, bye");
                            return;
                        }
                    }
                }

                if(!wassomethingWRong)
                {
                    break;
                }
            }

			// Only objects on layers in layersToProject are moved, while the cache still holds
			// every object of type T.
			LayerMask layerMask = GameParameters.Instance.layersToProject;
			for(int objectIndex = allObjects.Length; --objectIndex >= 0; )
			{
				T current = allObjects[objectIndex];				
				if (current.gameObject.IsInLayerMask(layerMask))
				{
                    Action(current);
				}
			}
        }
    }
    
    class SpriteRendererAction : BehaviourAction<SpriteRenderer>
    {
        protected override void Action(SpriteRenderer spriteRenderer)
        {
            spriteRenderer.sortingOrder = planeProj.SetPosition(spriteRenderer.transform);
        }
    }

    class CinematicWaypointAction : BehaviourAction<CinematicWaypoint>
    {
        protected override void Action(CinematicWaypoint waypoint)
        {
            planeProj.SetPosition(waypoint.transform);
        }
    }

    class PlaneAnchorAction : BehaviourAction<PlaneAnchor>
    {
        protected override void Action(PlaneAnchor anchor)
        {
            // Anchors without an OffsetAnchor are logged and skipped; the others apply themselves.
            if(anchor.OffsetAnchor == null)
            {
                Debug.LogError("Anchor " + anchor.name + " Offset is null");
                return;
            }

            anchor.Apply(planeProj);
        }
    }
    #endregion    
    #endregion
}
