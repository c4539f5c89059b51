// Stand-in for UnityEngine.ParticleSystem: no particle is simulated. A system plays for its duration, then as long as
// its last particles live, unless it loops; it starts by itself when its object becomes active if it plays on awake,
// stops when the object goes inactive, and keeps its module settings.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public float constant { get { return constantMax; } set { constantMin = constantMax = value; } }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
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
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = 10f;
        }

        public struct MainModule
        {
            internal Settings s;
            public float duration { get { return s.duration; } set { s.duration = value; } }
            public bool loop { get { return s.loop; } set { s.loop = value; } }
            public bool playOnAwake { get { return s.playOnAwake; } set { s.playOnAwake = value; } }
            public MinMaxCurve startLifetime { get { return s.startLifetime; } set { s.startLifetime = value; } }
            public MinMaxCurve startSpeed { get { return s.startSpeed; } set { s.startSpeed = value; } }
        }

        public struct EmissionModule
        {
            internal Settings s;
            public bool enabled { get { return s.emissionEnabled; } set { s.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return s.rateOverTime; } set { s.rateOverTime = value; } }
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

        public ParticleSystem()
        {
            s_Systems.Add(this);
        }

        public MainModule main { get { return new MainModule { s = m_Settings }; } }
        public EmissionModule emission { get { return new EmissionModule { s = m_Settings }; } }
        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public bool isPaused { get { return m_Paused; } }
        public float time { get { return m_Time; } set { m_Time = value; } }

        IEnumerable<ParticleSystem> Tree(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (var p in Tree(withChildren))
            {
                if (!p.m_Playing)
                    p.m_Time = 0f;
                p.m_Playing = true;
                p.m_Paused = false;
            }
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (var p in Tree(withChildren))
                p.m_Playing = p.m_Paused = false;
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (var p in Tree(withChildren))
                if (p.m_Playing)
                    p.m_Paused = true;
        }

        public void Clear() { Clear(true); }
        /// <summary>
        /// An empty body here, because no particles are simulated; Unity removes the live
        /// particles.
        /// </summary>
        public void Clear(bool withChildren) { }

        static void TickAll()
        {
            s_Systems.RemoveAll(p => p == null);
            foreach (var p in s_Systems.ToArray())
            {
                bool active = p.gameObject.activeInHierarchy && p.gameObject.scene.isLoaded;
                if (active && !p.m_WasActive && p.m_Settings.playOnAwake)
                    p.Play(false);
                if (!active && p.m_WasActive)
                    p.Stop(false);
                p.m_WasActive = active;
                if (!active || !p.isPlaying)
                    continue;
                p.m_Time += Time.deltaTime;
                // A non-looping system with duration 5 and startLifetime 5 stops playing once
                // m_Time reaches 10; Unity stops it when its last real particle dies.
                if (!p.m_Settings.loop && p.m_Time >= p.m_Settings.duration + p.m_Settings.startLifetime.constantMax)
                    p.m_Playing = false;
            }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }
}
