/*
 * Moves a character along a NavMesh path to the nearest anchor point of its destination. InitPath
 * computes the path once, retrying toward the closest NavMesh edge if the path is partial, and
 * keeps its corners. Update then walks the corners segment by segment, interpolating with a 0..1
 * progress that grows by speed over segment length. After the last corner, Finished snaps to the
 * end point and Arrived stops running, faces the anchor direction and raises ArrivedEvent.
 * Positions are kept in NavMesh space and converted through PlaneProj, and a cheat switches to an
 * older update that steps straight toward each corner.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.AI;


public class MoveToState : CharacterState
{
    /// <summary>
    /// Static hook raised on each arrival of any character using this state or its subclasses.
    /// </summary>
    public static Action<CharacterBehaviour> ArrivedEvent = null;

    protected MoveToParam myParam;
    protected NavMeshAgent agent;
    /// <summary>
    /// Used only by the older update, where zero means a new direction toward the current corner
    /// must be picked.
    /// </summary>
    protected Vector3 nextNormalizedDirection = Vector3.zero;

    [EditorPrefs]
    private static bool showDebug = false;
    [EditorPrefs]
    private static bool useOldUpdate = false;


    protected NavMeshPath agentPath = null;
    protected int currentSegmentIndex = 0;
    protected float currentSegmentProgress = 0f;
    /// <summary>
    /// Inverse of the current segment's length, so distance times this gives progress; a 4-unit
    /// segment gives 0.25.
    /// </summary>
    protected float worldToSegment;

    protected Transform contextTransform;
    protected Vector3 lookAtDirectionAtEnd;
    protected Vector3 endPosition;

    /// <summary>
    /// Moves keep updating while a story plays.
    /// </summary>
    protected override bool updateInStory { get { return true; } }

    public MoveToState()
    { }

    public override void begin()
    {
        base.begin();

        myParam = baseParam as MoveToParam;

        // Any open balloon on the character is closed as it sets off.
        _context.Character.CloseBalloon(false);

        // Without a destination, the move only reports a mistake and no path is built.
        if (myParam._destination == null)
        {
            Debug.LogError("Begun MoveToState but character has no destination");
            OnMistake();
            return;
        }

        contextTransform = _context.transformCached;
        OnStartMoving();

        InitPath();
    }

    protected virtual void InitPath()
    {
        Vector3 startPosition = Singleton<PlaneProj>.Instance.WorldToNavmesh(contextTransform.position);
        AnchorPoint nearestPoint = myParam._destination.GetNearestCharacterPoint(_context);
        // With no anchor point, the end equals the start, so the move finishes on the spot facing
        // -Z.
        endPosition = nearestPoint == null ? startPosition : nearestPoint.NavMeshPosition;
        lookAtDirectionAtEnd = nearestPoint == null ? new Vector3(0,0,-1) : nearestPoint.WorldDirection;
        
        // A character already at the end point arrives at once without building a path.
        if (startPosition == endPosition)
        {
            Finished();
            return;
        }

        agentPath = new NavMeshPath();
        // Until a valid first segment is set, the character holds its current position.
        start = destination = startPosition;
        worldToSegment = 0f;
        currentSegmentProgress = 0f;
        NavMesh.CalculatePath(startPosition, endPosition, NavMesh.AllAreas, agentPath);
        // A partial path means the end can't be reached. The closest NavMesh edge to it is tried
        // once, and the move fails if that path is also partial.
        if (agentPath.status == NavMeshPathStatus.PathPartial)
        {
            NavMeshHit hit;
            if (!NavMesh.FindClosestEdge(endPosition, out hit, NavMesh.AllAreas))
            {
                Debug.LogError("Path to destination " + myParam._destination + " is invalid for " + _context.name + "(" + endPosition + ")");
                OnMistake();
                return;
            }
            NavMesh.CalculatePath(startPosition, hit.position, NavMesh.AllAreas, agentPath);


            if (agentPath.status == NavMeshPathStatus.PathPartial)
            {
                Debug.LogError("Path to destination " + myParam._destination + " is invalid for " + _context.name + "(" + endPosition + ")");
                OnMistake();
                return;
            }
        }
        // NextSegment loads corners 0 and 1, and the character turns toward its first target.
        currentSegmentIndex = 0;
        if (!useOldUpdate)
        {
            currentSegmentProgress = 0f;
            agentPathCorners = agentPath.corners;
            NextSegment();
            _context.SetLookAt(destination);
        }
    }

    Vector3[] agentPathCorners;
    Vector3 start, destination;
    /// <summary>
    /// Draws each path segment in cyan for the one being walked and magenta for the rest; the
    /// walked one ends at currentSegmentIndex.
    /// </summary>
    private void ShowDebug(bool init, float deltaTime)
    {
        if (agentPathCorners == null)
            return;

        PlaneProj plane = Singleton<PlaneProj>.Instance;
        for (int i = 0; i < agentPathCorners.Length -1; i++)
        {
            bool curDir = i+1 == currentSegmentIndex;
            var start = plane.NavmeshToWorld(agentPathCorners[i]);
            var end = plane.NavmeshToWorld(agentPathCorners[i + 1]);
            var color = curDir ? Color.cyan : Color.magenta;
            Debug.DrawLine(start, end, color);
        }
        var cur = _context.transformCached.position;
        
    }
    
    /// <summary>
    /// The character snaps to the stored end point, not the last corner, before Arrived runs.
    /// </summary>
    private void Finished()
    {
        agentPathCorners = null;
        SetCharacterPosition(endPosition);
        Arrived();
    }

    /// <returns>if we arrived</returns>
    private bool ComputeProgression()
    {
        // Overshoot carries into the next segment as a distance. Example: progress 1.5 on a 2-unit
        // segment leaves 0.5, which is 1 unit; on a 4-unit next segment that becomes 0.25. The
        // loop repeats while the carried distance still overruns short segments.
        while (currentSegmentProgress >= 1f)
        {
            currentSegmentProgress -= 1f;
            float remainderRatio = currentSegmentProgress / worldToSegment;
            if (NextSegment())
                return true;
            currentSegmentProgress = remainderRatio * worldToSegment;
        }
        _context.SetLookAt(destination);
        return false;
    }

    /// <returns>if we arrived</returns>
    bool NextSegment()
    {
        // With no corners, or past the last one, the move ends.
        if(agentPathCorners == null || currentSegmentIndex >= agentPathCorners.Length - 1)
        {
            Finished();
            return true;
        }
        // The index is advanced so that it names the destination corner of the new segment.
        start = agentPathCorners[currentSegmentIndex++];
        destination = agentPathCorners[currentSegmentIndex];

        worldToSegment = 1f / (destination - start).magnitude;

        return false;
    }

    public override void update(float deltaTime)
    {
        // A paused or zero-length frame makes no movement.
        if (deltaTime <= 0)
            return;
        if (useOldUpdate)
        {
            updateold(deltaTime);
            return;
        }

        // Progress is added at the end of each update, so the previous frame's overshoot is
        // resolved here before the character is placed.
        bool init = currentSegmentProgress >= 1f;
        if(init && ComputeProgression())
            return;

        if(agentPath == null)
        {
            Finished();
            return;
        }
        // Example: progress 0.25 between (0,0,0) and (4,0,0) places the character at (1,0,0).
        var position = Vector3.Lerp(start, destination, currentSegmentProgress);

        SetCharacterPosition(position);
        if (showDebug)
        {
            ShowDebug(init, deltaTime);
        }
        //move that will be done on the next update:
        currentSegmentProgress += deltaTime*_context.Speed*worldToSegment;
    }

    /// <summary>
    /// Older stepping: each frame it heads along a fixed direction toward
    /// corners[currentSegmentIndex] by speed×deltaTime and snaps to the corner once it is within
    /// that step; the last corner triggers Arrived.
    /// </summary>
    public void updateold(float deltaTime)
    {
        if (deltaTime <= 0)
            return;

        if (agentPath == null)
        {
            Arrived();
            return;
        }

        Vector3[] corners = agentPath.corners;

        if (currentSegmentIndex >= corners.Length)
            return;

        PlaneProj plane = Singleton<PlaneProj>.Instance;
        Vector3 currentPosition = plane.WorldToNavmesh(contextTransform.position);

        Vector3 destinationPoint = corners[currentSegmentIndex];
        Vector3 distance = destinationPoint - currentPosition;

        if (nextNormalizedDirection == Vector3.zero)
        {
            nextNormalizedDirection = distance.normalized;
            _context.SetLookAt(destinationPoint);
        }

        float distanceThisFrame = _context.Speed * deltaTime;
        float sqrMag = distance.sqrMagnitude;

        // Squared lengths avoid a square root. With speed 2 and deltaTime 0.5 the step is 1, so a
        // corner closer than 1 unit is snapped to.
        if (sqrMag > distanceThisFrame * distanceThisFrame)
        {
            currentPosition += nextNormalizedDirection * distanceThisFrame;
        }
        else
        {
            nextNormalizedDirection = Vector3.zero;
            currentPosition = destinationPoint;

            if (currentSegmentIndex < corners.Length - 1)
                currentSegmentIndex++;
            else
            {
                contextTransform.position = plane.NavmeshToWorld(currentPosition);
                Arrived();
                return;
            }
        }
        contextTransform.position = plane.NavmeshToWorld(currentPosition);
    }

    public override void OnSelected() { }

    public override void OnDeselected() { }

    public override string ToString()
    {
        return baseParam.ToString();
    }

    protected virtual void OnStartMoving()
    {
        _context.Character.run = true;
    }

    protected virtual void Arrived()
    {
        _context.Character.run = false;
        // The character faces a point one anchor direction beyond the end point.
        _context.SetLookAt(endPosition + lookAtDirectionAtEnd);
        if (ArrivedEvent != null) ArrivedEvent(_context);
    }

    protected virtual void OnMistake()
    {
    }

	/// <summary>
	/// Takes a NavMesh-space position and converts it to world space through PlaneProj.
	/// </summary>
	private void SetCharacterPosition( Vector3 navMeshPosition )
	{
		contextTransform.position = Singleton<PlaneProj>.Instance.NavmeshToWorld( navMeshPosition );
	}

    /// <summary>
    /// Both cheats flip statics shared by every mover, so they affect all characters at once.
    /// </summary>
    [CheatFunction(CheatCategory.InGame, true)]
    static void ToggleNavigationDebug()
    {
        showDebug = !showDebug;
    }
    /// <summary>
    /// Label for the current update mode, shown in the cheat menu.
    /// </summary>
    static string NavigationType() { return useOldUpdate ? "NAV OLD UPDATE" : "NAV NEW UPDATE"; }

    [CheatFunction(CheatCategory.InGame, true, CustomMenuDisplay = "NavigationType")]
    static void ToggleNavigationUpdate()
    {
        useOldUpdate = !useOldUpdate;
    }
}
