// Stand-in for UnityEngine.ParticleSystem: no particle is simulated. A system plays for its duration (then as long as
// its particles live) unless it loops, starts by itself when its object becomes active if it plays on awake, and keeps
// its module settings.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemRenderMode { Billboard, Stretch, HorizontalBillboard, VerticalBillboard, Mesh, None }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin;
            public float constantMax;
            public float curveMultiplier;

            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; curveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }

            public float constant { get { return constantMax; } set { constantMin = constantMax = value; } }
            public float Evaluate(float time) { return constantMax; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public Color colorMin;
            public Color colorMax;
            public MinMaxGradient(Color color) { colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; }
            public Color color { get { return colorMax; } set { colorMin = colorMax = value; } }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        /// <summary>Settings kept by the system; the module structs read and write them.</summary>
        [System.Serializable]
        internal class Settings
        {
            public float duration = 5f;
            public bool loop = true;
            public bool playOnAwake = true;
            public MinMaxCurve startLifetime = 5f;
            public MinMaxCurve startSpeed = 5f;
            public MinMaxCurve startSize = 1f;
            public MinMaxCurve startRotation = 0f;
            public MinMaxCurve startDelay = 0f;
            public MinMaxGradient startColor = Color.white;
            public float simulationSpeed = 1f;
            public bool useUnscaledTime;
            public int maxParticles = 1000;
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = 10f;
            public MinMaxCurve rateOverDistance = 0f;
            public ParticleSystemStopBehavior stopAction;
        }

        public struct MainModule
        {
            internal Settings s;
            public float duration { get { return s.duration; } set { s.duration = value; } }
            public bool loop { get { return s.loop; } set { s.loop = value; } }
            public bool playOnAwake { get { return s.playOnAwake; } set { s.playOnAwake = value; } }
            public MinMaxCurve startLifetime { get { return s.startLifetime; } set { s.startLifetime = value; } }
            public MinMaxCurve startSpeed { get { return s.startSpeed; } set { s.startSpeed = value; } }
            public MinMaxCurve startSize { get { return s.startSize; } set { s.startSize = value; } }
            public MinMaxCurve startRotation { get { return s.startRotation; } set { s.startRotation = value; } }
            public MinMaxCurve startDelay { get { return s.startDelay; } set { s.startDelay = value; } }
            public MinMaxGradient startColor { get { return s.startColor; } set { s.startColor = value; } }
            public float simulationSpeed { get { return s.simulationSpeed; } set { s.simulationSpeed = value; } }
            public bool useUnscaledTime { get { return s.useUnscaledTime; } set { s.useUnscaledTime = value; } }
            public int maxParticles { get { return s.maxParticles; } set { s.maxParticles = value; } }
        }

        public struct EmissionModule
        {
            internal Settings s;
            public bool enabled { get { return s.emissionEnabled; } set { s.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return s.rateOverTime; } set { s.rateOverTime = value; } }
            public MinMaxCurve rateOverDistance { get { return s.rateOverDistance; } set { s.rateOverDistance = value; } }
        }

        static readonly List<ParticleSystem> s_Systems = new List<ParticleSystem>();

        static ParticleSystem()
        {
            Host.Ticked += TickAll;
            Host.ResetParts += () => s_Systems.Clear();
        }

        Settings m_Settings = new Settings();
        [System.NonSerialized] bool m_Playing;
        [System.NonSerialized] bool m_Paused;
        [System.NonSerialized] bool m_WasActive;
        [System.NonSerialized] float m_Time;
        [System.NonSerialized] float m_Left;

        public ParticleSystem()
        {
            s_Systems.Add(this);
        }

        public MainModule main { get { return new MainModule { s = m_Settings }; } }
        public EmissionModule emission { get { return new EmissionModule { s = m_Settings }; } }

        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !m_Playing && !m_Paused; } }
        public bool isEmitting { get { return isPlaying && m_Settings.emissionEnabled && (m_Settings.loop || m_Time < m_Settings.duration); } }
        public int particleCount { get { return isEmitting ? 1 : 0; } }
        public float time { get { return m_Time; } set { m_Time = value; } }
        public float totalTime { get { return m_Time; } }

        IEnumerable<ParticleSystem> Tree(bool withChildren)
        {
            if (!withChildren)
                return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (var p in Tree(withChildren))
            {
                if (!p.m_Playing || p.m_Paused)
                {
                    if (!p.m_Paused)
                        p.m_Time = 0f;
                    p.m_Left = p.m_Settings.duration + p.m_Settings.startLifetime.constantMax;
                }
                p.m_Playing = true;
                p.m_Paused = false;
            }
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var p in Tree(withChildren))
            {
                p.m_Playing = false;
                p.m_Paused = false;
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (var p in Tree(withChildren))
                if (p.m_Playing)
                    p.m_Paused = true;
        }

        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { }

        public void Emit(int count)
        {
            if (count > 0 && !m_Playing)
            {
                m_Playing = true;
                m_Time = m_Settings.duration;
                m_Left = m_Settings.startLifetime.constantMax;
            }
        }

        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (var p in Tree(withChildren))
            {
                if (restart)
                    p.m_Time = 0f;
                p.Advance(t);
            }
        }

        void Advance(float dt)
        {
            m_Time += dt;
            m_Left -= dt;
            if (!m_Settings.loop && m_Left <= 0f)
                m_Playing = false;
        }

        static void TickAll()
        {
            s_Systems.RemoveAll(p => p == null);
            foreach (var p in s_Systems.ToArray())
            {
                if (p.gameObject == null)
                    continue;
                bool active = p.gameObject.activeInHierarchy;
                if (active && !p.m_WasActive && p.m_Settings.playOnAwake)
                    p.Play(false);
                if (!active && p.m_WasActive)
                    p.Stop(false);
                p.m_WasActive = active;
                if (!active || !p.isPlaying)
                    continue;
                float dt = (p.m_Settings.useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * p.m_Settings.simulationSpeed;
                p.Advance(dt);
            }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode;
        public Mesh mesh;
        public float minParticleSize;
        public float maxParticleSize = 0.5f;
    }
}
