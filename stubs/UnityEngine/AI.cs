// Stand-in for UnityEngine.AI: the navigation mesh is flat. Each NavMeshSurface that is built adds a horizontal plane
// at its height (its mesh's, else its own); queries answer on the nearest plane and paths go straight. A NavMeshAgent
// walks straight to its destination at its speed each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        internal NavMeshPathStatus m_Status = NavMeshPathStatus.PathInvalid;

        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
        public NavMeshPathStatus status { get { return m_Status; } }

        public int GetCornersNonAlloc(Vector3[] results)
        {
            int n = Math.Min(results.Length, m_Corners.Length);
            Array.Copy(m_Corners, results, n);
            return n;
        }

        public void ClearCorners()
        {
            m_Corners = new Vector3[0];
            m_Status = NavMeshPathStatus.PathInvalid;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        static readonly Dictionary<NavMeshSurface, float> planes = new Dictionary<NavMeshSurface, float>();

        static NavMesh()
        {
            Host.ResetParts += () => planes.Clear();
        }

        internal static void AddPlane(NavMeshSurface surface, float height) { planes[surface] = height; }
        internal static void RemovePlane(NavMeshSurface surface) { planes.Remove(surface); }

        static bool Project(Vector3 p, out Vector3 onPlane)
        {
            onPlane = p;
            bool found = false;
            float best = 0f;
            foreach (var kv in planes)
            {
                float d = Mathf.Abs(p.y - kv.Value);
                if (!found || d < best)
                {
                    found = true;
                    best = d;
                    onPlane = new Vector3(p.x, kv.Value, p.z);
                }
            }
            return found;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            Vector3 p;
            if (!Project(sourcePosition, out p) || Vector3.Distance(p, sourcePosition) > maxDistance)
                return false;
            hit = new NavMeshHit { position = p, normal = Vector3.up, distance = Vector3.Distance(p, sourcePosition), mask = areaMask, hit = true };
            return true;
        }

        /// <summary>A plane without bounds has no edge to find.</summary>
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            Vector3 p;
            Project(sourcePosition, out p);
            hit = new NavMeshHit { position = p, normal = Vector3.up, distance = float.PositiveInfinity, mask = areaMask };
            return false;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.ClearCorners();
            Vector3 a, b;
            if (!Project(sourcePosition, out a) || !Project(targetPosition, out b))
                return false;
            path.m_Corners = new[] { a, b };
            path.m_Status = NavMeshPathStatus.PathComplete;
            return true;
        }

        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            Vector3 p;
            Project(targetPosition, out p);
            hit = new NavMeshHit { position = p, normal = Vector3.up, distance = Vector3.Distance(sourcePosition, p), mask = areaMask };
            return false;
        }
    }

    /// <summary>Building adds the surface's plane to the navigation mesh: the height of its mesh if it has one,
    /// else its own height.</summary>
    public class NavMeshSurface : Behaviour
    {
        public int agentTypeID;
        public int defaultArea;

        public void BuildNavMesh()
        {
            float height = transform.position.y;
            var filter = GetComponent<MeshFilter>();
            var mesh = filter != null ? filter.sharedMesh : null;
            if (mesh != null && mesh.vertices.Length > 0)
            {
                float sum = 0f;
                foreach (var v in mesh.vertices)
                    sum += transform.TransformPoint(v).y;
                height = sum / mesh.vertices.Length;
            }
            NavMesh.AddPlane(this, height);
        }

        public void RemoveData()
        {
            NavMesh.RemovePlane(this);
        }

        void OnDestroy()
        {
            NavMesh.RemovePlane(this);
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving;
        public Vector3 size = Vector3.one;
        public Vector3 center;
    }

    /// <summary>Walks straight to its destination at its speed each frame, turning to face the way it goes.</summary>
    public class NavMeshAgent : Behaviour, IFrameTick
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float acceleration = 8f;
        public float stoppingDistance;
        public float radius = 0.5f;
        public float height = 2f;
        public float baseOffset;
        public bool autoBraking = true;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public bool isStopped;
        public int areaMask = NavMesh.AllAreas;

        [NonSerialized] bool m_HasPath;
        [NonSerialized] Vector3 m_Destination;
        [NonSerialized] Vector3 m_Velocity;
        [NonSerialized] NavMeshPath m_Path = new NavMeshPath();

        public Vector3 destination
        {
            get { return m_Destination; }
            set { SetDestination(value); }
        }

        public bool hasPath { get { return m_HasPath; } }
        public bool pathPending { get { return false; } }
        public NavMeshPathStatus pathStatus { get { return m_Path.status; } }
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 desiredVelocity { get { return m_Velocity; } }
        public Vector3 nextPosition { get { return transform.position; } set { if (updatePosition) transform.position = value; } }
        public Vector3 steeringTarget { get { return destination; } }
        public bool isOnNavMesh { get { NavMeshHit h; return NavMesh.SamplePosition(transform.position, out h, height, areaMask); } }
        public float remainingDistance { get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; } }

        public NavMeshPath path
        {
            get { return m_Path; }
            set { SetPath(value); }
        }

        public bool SetDestination(Vector3 target)
        {
            var p = new NavMeshPath();
            if (!NavMesh.CalculatePath(transform.position, target, areaMask, p))
                return false;
            return SetPath(p);
        }

        public bool SetPath(NavMeshPath p)
        {
            if (p == null || p.m_Corners.Length == 0)
                return false;
            m_Path = p;
            m_Destination = p.m_Corners[p.m_Corners.Length - 1];
            m_HasPath = true;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath p)
        {
            return NavMesh.CalculatePath(transform.position, targetPosition, areaMask, p);
        }

        public void ResetPath()
        {
            m_HasPath = false;
            m_Path = new NavMeshPath();
            m_Velocity = Vector3.zero;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        public void Move(Vector3 offset)
        {
            transform.position += offset;
        }

        public void Stop() { isStopped = true; }
        public void Resume() { isStopped = false; }

        void IFrameTick.FrameTick()
        {
            if (!m_HasPath || isStopped)
            {
                m_Velocity = Vector3.zero;
                return;
            }
            Vector3 pos = transform.position;
            Vector3 to = m_Destination - pos;
            float dist = to.magnitude;
            float step = speed * Time.deltaTime;
            if (dist <= stoppingDistance || dist <= step)
            {
                // Arrived: the last step ends on the destination unless it stops short of it.
                if (updatePosition && dist > stoppingDistance)
                    transform.position = m_Destination;
                m_Velocity = Vector3.zero;
                m_HasPath = false;
                return;
            }
            Vector3 dir = to / dist;
            m_Velocity = dir * speed;
            if (updatePosition)
                transform.position = pos + dir * step;
            if (updateRotation && (dir.x != 0f || dir.z != 0f))
                transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0f, dir.z));
        }
    }
}
