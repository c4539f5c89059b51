/*
 * Singleton that moves Transforms and RectTransforms along Catmull-Rom curves over a duration
 * given in milliseconds. Each MoveTransform or MoveRectTransform overload wraps its arguments in a
 * moving-object subclass, which places the object at its start right away, and adds it to a list.
 * Update advances every entry using Time.time and removes entries that have arrived or thrown. The
 * subclasses differ only in where the four curve points come from: fixed values, or an end point
 * read each frame from a Transform, a RectTransform's anchoredPosition or a delegate, with the
 * outer points recomputed below the ends. Clearing the level drops all moves without calling their
 * arrival callbacks.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using Random = UnityEngine.Random;

public class MoveTransformWithCMR : AutoSingleton<MoveTransformWithCMR>
{
    /// <summary>
    /// Active moves. Update walks it from the end.
    /// </summary>
    protected List<ACMRMovingObject> movingObjects;
    /// <summary>
    /// Update fills this in descending index order, so removing in list order never shifts an index
    /// still waiting to be removed.
    /// </summary>
    protected List<int> objectsToRemove;

    protected override void Awake()
    {
        base.Awake();
        movingObjects = new List<ACMRMovingObject>();
        objectsToRemove = new List<int>();
        // Registered in Awake and removed in OnDestroy, so it lives as long as the singleton.
        GameEventSystem.Events.onClearLevel.AddListener(OnClearLevel, this);
    }

    private void OnDestroy()
    {
        GameEventSystem.Events.onClearLevel.RemoveListener(OnClearLevel);
    }

    /// <summary>
    /// Moves in flight stop where they are, and their OnObjectArrived callbacks never run.
    /// </summary>
    private void OnClearLevel()
    {
        objectsToRemove.Clear();
        movingObjects.Clear();
    }

    public void MoveTransform(Transform movingTransform, Vector3 startPosition, Transform transformEndPosition, int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
    {
        // The end follows transformEndPosition every frame, and the outer curve points are
        // recomputed from it each time.
        var movingObject = new CMRMovingObjectDynamic(movingTransform, startPosition, transformEndPosition, travelDuration, controlPointInfluenceFactor, OnObjectArrived);

        movingObjects.Add(movingObject);
    }

    public void MoveTransform(Transform movingTransform, Vector3 startPosition, Func<Vector3> CalculateEndPosition, int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
    {
        // The end point comes from the delegate on every frame, so it must stay callable until the
        // move arrives.
        var movingObject = new CMRMovingObjectFunc(movingTransform, startPosition, CalculateEndPosition, travelDuration, controlPointInfluenceFactor, OnObjectArrived);

        movingObjects.Add(movingObject);
    }

    public void MoveRectTransform(RectTransform movingRectTransform, Vector2 startPosition, RectTransform rectTransformEndPosition, int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
    {
        // Positions are anchoredPosition values, both for the start and for the followed end rect.
        var movingObject = new CMRMovingRectDynamic(movingRectTransform, startPosition, rectTransformEndPosition, travelDuration, controlPointInfluenceFactor, OnObjectArrived);

        movingObjects.Add(movingObject);
    }

    public void MoveRectTransform(RectTransform movingRectTransform, Vector2 startPosition, Func<Vector2> CalculateEndPosition, int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
    {
        var movingObject = new CMRMovingRectFunc(movingRectTransform, startPosition, CalculateEndPosition, travelDuration, controlPointInfluenceFactor, OnObjectArrived);

        movingObjects.Add(movingObject);
    }

    /// <summary>
    /// Move a Transform with Centripetal Catmull-Rom
    /// </summary>
    /// <param name="movingTransform">The GameObject to move</param>
    /// <param name="startPosition">The point where the movement should start</param>
    /// <param name="endPosition">The point where the movement should end</param>
    /// <param name="travelDuration">Duration in ms</param>
    /// <param name="controlPointInfluenceFactor">the height of the control points arc is the distance between the two points multiplied by the Control Point Influence Factor</param>
    public void MoveTransform(Transform movingTransform, Vector3 startPosition, Vector3 endPosition, int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
    {
        // Example: start (0,0,0), end (4,3,0), factor 1 gives distance 5, p0 (0,-5,0) and p3
        // (4,-2,0).
        CalculateControlPoints(startPosition, endPosition, out Vector3 p0, out Vector3 p3, controlPointInfluenceFactor);

        // The curve points are fixed here, with the factor already applied to p0 and p3.
        MoveTransform(movingTransform, p0, startPosition, endPosition, p3, travelDuration, controlPointInfluenceFactor, OnObjectArrived);
    }

    /// <summary>
    /// Move a Transform with Centripetal Catmul-Rom Spline
    /// </summary>
    /// <param name="movingTransform">The GameObject to move</param>
    /// <param name="p0">The points that go through p1 to give the directions of the leaving the starting point</param>
    /// <param name="startPosition">The point where the movement should start</param>
    /// <param name="endPosition">The point where the movement should end</param>
    /// <param name="p3">The points that arrive in endPosition to give the directions of the final movement segment</param>
    /// <param name="travelDuration">Duration in ms</param>
    public void MoveTransform(Transform movingTransform, Vector3 p0, Vector3 startPosition, Vector3 endPosition, Vector3 p3, int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
    {
        // Every curve point is fixed for the whole move.
        var movingObject = new CMRMovingObject(movingTransform, p0, startPosition, endPosition, p3, travelDuration, OnObjectArrived);

        movingObjects.Add(movingObject);
    }

    /// <summary>
    /// Move a GameObject with Centripetal Catmull-Rom along a RectTransform
    /// </summary>
    /// <param name="movingTransform">The GameObject to move</param>
    /// <param name="startPosition">The point where the movement should start</param>
    /// <param name="endPosition">The point where the movement should end</param>
    /// <param name="travelDuration">Duration in ms</param>
    /// <param name="controlPointInfluenceFactor">the height of the control points arc is the distance between the two points multiplied by the Control Point Influence Factor</param>
    public void MoveRectTransform(RectTransform movingTransform, Vector2 startPosition, Vector2 endPosition, int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
    {
        // The Vector2 ends become Vector3 with z 0, and the control points are offset downward in
        // anchored y.
        CalculateControlPoints(startPosition, endPosition, out Vector3 p0, out Vector3 p3, controlPointInfluenceFactor);

        MoveRectTransform(movingTransform, p0, startPosition, endPosition, p3, travelDuration, controlPointInfluenceFactor, OnObjectArrived);
    }

    /// <summary>
    /// Move a GameObject with Centripetal Catmul-Rom Spline
    /// </summary>
    /// <param name="movingTransform">The GameObject to move</param>
    /// <param name="p0">The points that go through p1 to give the directions of the leaving the starting point</param>
    /// <param name="startPosition">The point where the movement should start</param>
    /// <param name="endPosition">The point where the movement should end</param>
    /// <param name="p3">The points that arrive in endPosition to give the directions of the final movement segment</param>
    /// <param name="travelDuration">Duration in ms</param>
    public void MoveRectTransform(RectTransform movingTransform, Vector3 p0, Vector3 startPosition, Vector3 endPosition, Vector3 p3, int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
    {
        // Positions are written as anchoredPosition, so z is dropped.
        var movingObject = new CMRMovingRect(movingTransform, p0, startPosition, endPosition, p3, travelDuration, controlPointInfluenceFactor, OnObjectArrived);

        movingObjects.Add(movingObject);
    }

    private void Update()
    {
        // One time sample is shared by every move this frame, so moves started together stay in
        // step.
        var currentTime = Time.time;

        for (int i = movingObjects.Count - 1; i >= 0; i--)
        {
            try
            {
                movingObjects[i].MoveObject(currentTime);
            }
            catch (Exception e)
            {
                // A move whose object, target or end-point delegate can no longer be used is dropped.
                Debug.LogException(e);
                objectsToRemove.Add(i);
                continue;
            }

            // Checked after the move, so an entry that arrives this frame is removed in the same
            // Update, after its callback has run.
            if (movingObjects[i].ObjectHasArrived())
            {
                objectsToRemove.Add(i);
            }
        }

        // Indices are in descending order here because the first loop counted down.
        for (var i = 0; i < objectsToRemove.Count; i++)
        {
            movingObjects.RemoveAt(objectsToRemove[i]);
        }
        objectsToRemove.Clear();
    }

    /// <summary>
    /// Calculates the two control points in the case where only the two extremity points are known, the calculated points will help in the calculation of a curve with an arc between p1 and p2
    /// </summary>
    public static void CalculateControlPoints(Vector3 p1, Vector3 p2, out Vector3 p0, out Vector3 p3, float controlPointInfluenceFactor = 1f)
    {
        // Each end is shifted straight down by factor × distance. The tangent at p1 then points
        // along p2 − p0, which has an upward part, so the path bulges upward between the ends. A
        // factor of 0 puts p0 on p1 and p3 on p2.
        var distance = (p2 - p1).magnitude;

        p0 = p1 + Vector3.down * controlPointInfluenceFactor * distance;
        p3 = p2 + Vector3.down * controlPointInfluenceFactor * distance;
    }

    /// <summary>
    /// Holds the timing and arrival logic. Subclasses supply the four curve points and how a
    /// position is written.
    /// </summary>
    protected abstract class ACMRMovingObject
    {
        protected int travelDuration;
        protected Action OnObjectArrived;

        /// <summary>
        /// Seconds since startTime, whereas travelDuration is in milliseconds.
        /// </summary>
        protected float timer;
        protected float startTime;
        protected bool arrived;

        protected ACMRMovingObject(){}

        protected abstract Vector3 GetP0();
        protected abstract Vector3 GetP1();
        protected abstract Vector3 GetP2();
        protected abstract Vector3 GetP3();
        protected abstract void SetObjectPosition(Vector3 position);

        /// <summary>
        /// Defaults to 1. Only the subclasses that recompute the outer points read it.
        /// </summary>
        protected float controlPointInfluenceFactor = 1f;
        protected virtual float GetControlPointInfluenceFactor() => controlPointInfluenceFactor;

        /// <summary>
        /// Computed on every call from the current ends, so a moving end point reshapes the curve
        /// frame by frame.
        /// </summary>
        protected virtual Vector3 CalculateP0()
        {
            var p1 = GetP1();
            var p2 = GetP2();
            var distance = (p2 - p1).magnitude;
            var controlPointInfluenceFactor = GetControlPointInfluenceFactor();
            return p1 + Vector3.down * controlPointInfluenceFactor * distance;
        }

        protected virtual Vector3 CalculateP3()
        {
            var p1 = GetP1();
            var p2 = GetP2();
            var distance = (p2 - p1).magnitude;
            var controlPointInfluenceFactor = GetControlPointInfluenceFactor();
            return p2 + Vector3.down * controlPointInfluenceFactor * distance;
        }

        public virtual void MoveObject(float currentTime)
        {
            if (arrived)
            {
                return;
            }

            // Example: travelDuration 500, startTime 2.0. At time 2.3 the timer is 0.3 and t =
            // 0.6. At 2.6 the timer is 0.6, which exceeds 0.5, so the object snaps to its end and
            // arrives.
            timer = currentTime - startTime;

            // A timer exactly equal to the duration still interpolates at t = 1. Arrival then
            // happens on a later frame.
            if (timer <= travelDuration/1000f)
            {
                DoTheMove();
            }
            else
            {
                ObjectArrived();
            }
        }

        protected virtual void DoTheMove()
        {
            SetObjectPosition(CatmullRom.Get(GetP0(), GetP1(), GetP2(), GetP3(), timer / (travelDuration / 1000f)));
        }

        /// <summary>
        /// Snapping to P2 makes the final position exact even when the last interpolated frame had
        /// t below 1. If the callback throws, Update's catch still removes the entry.
        /// </summary>
        public virtual void ObjectArrived()
        {
            SetToFinalPosition();
            arrived = true;
            OnObjectArrived?.Invoke();
        }

        protected virtual void SetToFinalPosition()
        {
            SetObjectPosition(GetP2());
        }

        public virtual bool ObjectHasArrived()
        {
            return arrived;
        }
    }

    /// <summary>
    /// The null check lets a destroyed object be skipped quietly. The other variants write without
    /// a check, so a destroyed object throws and Update drops the move.
    /// </summary>
    protected class CMRMovingObject : ACMRMovingObject
    {
        protected Transform theObject;
        protected Vector3 p0, startPosition, endPosition, p3;

        public CMRMovingObject(Transform theObject, Vector3 p0, Vector3 startPosition, Vector3 endPosition, Vector3 p3, int travelDuration, Action OnObjectArrived = null)
        {
            this.theObject = theObject;
            this.p0 = p0;
            this.startPosition = startPosition;
            this.endPosition = endPosition;
            this.p3 = p3;
            this.travelDuration = travelDuration;
            this.OnObjectArrived = OnObjectArrived;

            timer = 0;
            arrived = false;
            startTime = Time.time;

            // A virtual call from the constructor reaches a subclass override before that
            // subclass's own fields are set.
            SetObjectPosition(startPosition);
        }

        protected override Vector3 GetP0()
        {
            return p0;
        }

        protected override Vector3 GetP1()
        {
            return startPosition;
        }

        protected override Vector3 GetP2()
        {
            return endPosition;
        }

        protected override Vector3 GetP3()
        {
            return p3;
        }

        protected override void SetObjectPosition(Vector3 position)
        {
            if (theObject != null)
                theObject.position = position;
        }
    }

    /// <summary>
    /// Same fixed curve points as the parent, but positions go to anchoredPosition instead of world
    /// position.
    /// </summary>
    protected class CMRMovingRect : CMRMovingObject
    {
        protected RectTransform theRect;

        public CMRMovingRect(RectTransform theRect, Vector2 p0, Vector2 startPosition, Vector2 endPosition, Vector2 p3, int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
            : base(theRect, p0, startPosition, endPosition, p3, travelDuration, OnObjectArrived)
        {
            this.theRect = theRect;
            // Repeated because the base constructor's call ran this override while theRect was
            // still null, so nothing moved then.
            SetObjectPosition(startPosition);
        }

        protected override void SetObjectPosition(Vector3 position)
        {
            // Converting to Vector2 drops z.
            if(theRect)
                theRect.anchoredPosition = position;
        }
    }

    protected class CMRMovingObjectDynamic : ACMRMovingObject
    {
        protected Transform theObject;
        protected Vector3 startPosition;

        protected Transform transformEndPosition;

        public CMRMovingObjectDynamic(Transform theObject, Vector3 startPosition, Transform transformEndPosition, int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
        {
            this.theObject = theObject;
            this.startPosition = startPosition;
            this.transformEndPosition = transformEndPosition;
            this.travelDuration = travelDuration;
            this.controlPointInfluenceFactor = controlPointInfluenceFactor;
            this.OnObjectArrived = OnObjectArrived;
            timer = 0;
            arrived = false;
            startTime = Time.time;

            SetObjectPosition(startPosition);
        }

        protected override Vector3 GetP0()
        {
            return CalculateP0();
        }

        protected override Vector3 GetP1()
        {
            return startPosition;
        }

        protected override Vector3 GetP2()
        {
            // Read every frame. If the target is destroyed this throws, and Update drops the move.
            return transformEndPosition.position;
        }

        protected override Vector3 GetP3()
        {
            return CalculateP3();
        }

        protected override void SetObjectPosition(Vector3 position)
        {
            theObject.position = position;
        }
    }

    protected class CMRMovingObjectFunc : ACMRMovingObject
    {

        private Func<Vector3> CalculateEndPosition;
        protected Transform theObject;
        protected Vector3 startPosition;

        public CMRMovingObjectFunc(Transform theObject, Vector3 startPosition, Func<Vector3> CalculateEndPosition, int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
        {
            this.theObject = theObject;
            this.startPosition = startPosition;
            this.CalculateEndPosition = CalculateEndPosition;
            this.travelDuration = travelDuration;
            this.controlPointInfluenceFactor = controlPointInfluenceFactor;
            this.OnObjectArrived = OnObjectArrived;
            timer = 0;
            arrived = false;
            startTime = Time.time;

            SetObjectPosition(startPosition);
        }

        protected override Vector3 GetP0()
        {
            return CalculateP0();
        }

        protected override Vector3 GetP1()
        {
            return startPosition;
        }

        protected override Vector3 GetP2()
        {
            // Called three times per interpolated frame: directly, and through CalculateP0 and
            // CalculateP3. It is called once more on arrival.
            return CalculateEndPosition();
        }

        protected override Vector3 GetP3()
        {
            return CalculateP3();
        }

        protected override void SetObjectPosition(Vector3 position)
        {
            theObject.position = position;
        }
    }

    protected class CMRMovingRectDynamic : ACMRMovingObject
    {
        protected RectTransform theRect;
        protected Vector2 startPosition;

        protected RectTransform rectTransformEndPosition;

        public CMRMovingRectDynamic(RectTransform theRect, Vector2 startPosition, RectTransform rectTransformEndPosition, int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
        {
            this.theRect = theRect;
            this.startPosition = startPosition;
            this.rectTransformEndPosition = rectTransformEndPosition;
            this.travelDuration = travelDuration;
            this.controlPointInfluenceFactor = controlPointInfluenceFactor;
            this.OnObjectArrived = OnObjectArrived;
            timer = 0;
            arrived = false;
            startTime = Time.time;

            SetObjectPosition(startPosition);
        }

        protected override Vector3 GetP0()
        {
            return CalculateP0();
        }

        protected override Vector3 GetP1()
        {
            return startPosition;
        }

        protected override Vector3 GetP2()
        {
            // The Vector2 becomes a Vector3 with z 0.
            return rectTransformEndPosition.anchoredPosition;
        }

        protected override Vector3 GetP3()
        {
            return CalculateP3();
        }

        protected override void SetObjectPosition(Vector3 position)
        {
            theRect.anchoredPosition = position;
        }
    }

    protected class CMRMovingRectFunc : ACMRMovingObject
    {
        protected RectTransform theRect;
        protected Vector2 startPosition;
        private Func<Vector2> CalculateEndPosition;

        public CMRMovingRectFunc(RectTransform theRect, Vector2 startPosition, Func<Vector2> CalculateEndPosition, int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
        {
            this.theRect = theRect;
            this.startPosition = startPosition;
            this.CalculateEndPosition = CalculateEndPosition;
            this.travelDuration = travelDuration;
            this.controlPointInfluenceFactor = controlPointInfluenceFactor;
            this.OnObjectArrived = OnObjectArrived;
            timer = 0;
            arrived = false;
            startTime = Time.time;

            SetObjectPosition(startPosition);
        }

        protected override Vector3 GetP0()
        {
            return CalculateP0();
        }

        protected override Vector3 GetP1()
        {
            return startPosition;
        }

        protected override Vector3 GetP2()
        {
            // Also called three times per interpolated frame, through GetP2 and both outer-point
            // calculations.
            return CalculateEndPosition();
        }

        protected override Vector3 GetP3()
        {
            return CalculateP3();
        }

        protected override void SetObjectPosition(Vector3 position)
        {
            theRect.anchoredPosition = position;
        }
    }
}
