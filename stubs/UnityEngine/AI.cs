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
        public float distance { get; set; }
        public bool hit { get; set; }
    }

    public class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        internal NavMeshPathStatus m_Status = NavMeshPathStatus.PathInvalid;

        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
        public NavMeshPathStatus status { get { return m_Status; } }

        internal void ClearCorners()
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
            hit = new NavMeshHit { position = p, distance = Vector3.Distance(p, sourcePosition), hit = true };
            return true;
        }

        /// <summary>A plane without bounds has no edge to find.</summary>
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            Vector3 p;
            Project(sourcePosition, out p);
            hit = new NavMeshHit { position = p, distance = float.PositiveInfinity };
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
    }

    /// <summary>Building adds the surface's plane to the navigation mesh: the height of its mesh if it has one,
    /// else its own height.</summary>
    public class NavMeshSurface : Behaviour
    {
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

        void OnDestroy()
        {
            NavMesh.RemovePlane(this);
        }
    }

    /// <summary>Walks straight to its destination at its speed each frame, turning to face the way it goes.</summary>
    public class NavMeshAgent : Behaviour, IFrameTick
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;

        [NonSerialized] bool m_HasPath;
        [NonSerialized] Vector3 m_Destination;
        [NonSerialized] Vector3 m_Velocity;

        public Vector3 destination
        {
            get { return m_Destination; }
            set { SetDestination(value); }
        }

        public bool hasPath { get { return m_HasPath; } }
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public float remainingDistance { get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; } }

        /// <summary>False when no path leads there (no navigation mesh is built).</summary>
        public bool SetDestination(Vector3 target)
        {
            var p = new NavMeshPath();
            if (!NavMesh.CalculatePath(transform.position, target, NavMesh.AllAreas, p))
                return false;
            m_Destination = p.m_Corners[p.m_Corners.Length - 1];
            m_HasPath = true;
            return true;
        }

        public void ResetPath()
        {
            m_HasPath = false;
            m_Velocity = Vector3.zero;
        }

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
                if (dist > stoppingDistance)
                    transform.position = m_Destination;
                m_Velocity = Vector3.zero;
                m_HasPath = false;
                return;
            }
            Vector3 dir = to / dist;
            m_Velocity = dir * speed;
            transform.position = pos + dir * step;
            if (dir.x != 0f || dir.z != 0f)
                transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0f, dir.z));
        }
    }
}
