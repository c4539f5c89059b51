// Stand-in for UnityEngine.Camera and RectTransformUtility: nothing is drawn, but a camera projects points between
// world, viewport and screen space (orthographic or perspective, looking down its local +z over the screen or its
// viewport rect), so the game's screen-to-world picking and UI placement work.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float depth;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        float m_Aspect = -1f;

        static readonly List<Camera> s_Cameras = new List<Camera>();

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in s_Cameras)
                    if (c != null && c.isActiveAndEnabled && c.CompareTag("MainCamera"))
                        return c;
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get { return s_Cameras.FindAll(c => c != null && c.isActiveAndEnabled).ToArray(); }
        }

        void OnEnable() { if (!s_Cameras.Contains(this)) s_Cameras.Add(this); }
        void OnDisable() { s_Cameras.Remove(this); }

        /// <summary>The part of the screen the camera shows, in pixels.</summary>
        Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
        }

        public float aspect
        {
            get
            {
                if (m_Aspect > 0f)
                    return m_Aspect;
                var r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { m_Aspect = value; }
        }

        /// <summary>Half the height of the view at <paramref name="distance"/> in front of the camera.</summary>
        float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = HalfHeight(local.z);
            if (half == 0f)
                return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (2f * half * aspect) + 0.5f, local.y / (2f * half) + 0.5f, local.z);
        }

        Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float half = HalfHeight(position.z);
            var local = new Vector3((position.x - 0.5f) * 2f * half * aspect, (position.y - 0.5f) * 2f * half, position.z);
            return transform.position + transform.rotation * local;
        }

        Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.width > 0f ? (position.x - r.x) / r.width : 0f, r.height > 0f ? (position.y - r.y) / r.height : 0f, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        /// <summary><paramref name="position"/>.z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
            return new Ray(near, far - near);
        }
    }

    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen position of a world point as <paramref name="cam"/> sees it; with no camera (an overlay
        /// canvas) world and screen are the same.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

        /// <summary>Where the ray through <paramref name="screenPoint"/> meets the plane of <paramref name="rect"/>.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            if (cam == null)
            {
                // Overlay: screen pixels are world units; the point lies on the rect's plane.
                Vector3 normal = rect.rotation * Vector3.back;
                Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, -1000f);
                float denom = Vector3.Dot(Vector3.forward, normal);
                if (Mathf.Approximately(denom, 0f))
                    return false;
                float d = Vector3.Dot(rect.position - origin, normal) / denom;
                worldPoint = origin + Vector3.forward * d;
                return true;
            }
            Ray ray = cam.ScreenPointToRay(screenPoint);
            Vector3 n = rect.rotation * Vector3.back;
            float den = Vector3.Dot(ray.direction, n);
            if (Mathf.Approximately(den, 0f))
                return false;
            float dist = Vector3.Dot(rect.position - ray.origin, n) / den;
            if (dist < 0f)
                return false;
            worldPoint = ray.GetPoint(dist);
            return true;
        }
    }
}
