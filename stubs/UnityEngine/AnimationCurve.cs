// Stand-in for UnityEngine.AnimationCurve, Keyframe and Gradient: keyed curves evaluated with cubic Hermite segments,
// and colour gradients blended between keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    [Serializable]
    public struct Keyframe
    {
        [SerializeField] float m_Time;
        [SerializeField] float m_Value;
        [SerializeField] float m_InTangent;
        [SerializeField] float m_OutTangent;
        // tangents computed from the neighbours (keys added by time and value)
        [SerializeField] internal bool m_Auto;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; m_Auto = false;
        }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
        public float inWeight { get; set; }
        public float outWeight { get; set; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set
            {
                m_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
                m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }
        public int length => m_Keys.Count;
        public Keyframe this[int index] => m_Keys[index];

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float s = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
            => new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));

        public int AddKey(float time, float value)
        {
            var k = new Keyframe(time, value) { m_Auto = true };
            int i = AddKey(k);
            if (i >= 0) SmoothAuto();
            return i;
        }
        // returns the index of the new key, or -1 when a key already sits at that time
        public int AddKey(Keyframe key)
        {
            foreach (var k in m_Keys) if (k.time == key.time) return -1;
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
            m_Keys.Insert(i, key);
            return i;
        }
        public int MoveKey(int index, Keyframe key)
        {
            m_Keys.RemoveAt(index);
            // If a key already sits at the new time, the key removed here is lost and -1 is
            // returned; Unity keeps the key in that case, placing it at the old key's time.
            return AddKey(key);
        }
        public void RemoveKey(int index) => m_Keys.RemoveAt(index);
        /// <summary>
        /// In this stub, weight is ignored and both tangents are set to the slope between the
        /// neighbouring keys. In Unity, weight changes how much the tangents are smoothed.
        /// </summary>
        public void SmoothTangents(int index, float weight)
        {
            var k = m_Keys[index];
            float s = Slope(index);
            k.inTangent = s; k.outTangent = s;
            m_Keys[index] = k;
        }

        float Slope(int i)
        {
            int n = m_Keys.Count;
            if (n < 2) return 0f;
            var a = m_Keys[Math.Max(0, i - 1)];
            var b = m_Keys[Math.Min(n - 1, i + 1)];
            return b.time == a.time ? 0f : (b.value - a.value) / (b.time - a.time);
        }

        void SmoothAuto()
        {
            for (int i = 0; i < m_Keys.Count; i++)
            {
                var k = m_Keys[i];
                if (!k.m_Auto) continue;
                float s = Slope(i);
                k.inTangent = s; k.outTangent = s;
                m_Keys[i] = k;
            }
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (n == 1) return m_Keys[0].value;
            float t0 = m_Keys[0].time, t1 = m_Keys[n - 1].time, len = t1 - t0;
            if (time < t0) time = Wrap(time, t0, len, preWrapMode);
            else if (time > t1) time = Wrap(time, t0, len, postWrapMode);
            if (time <= t0) return m_Keys[0].value;
            if (time >= t1) return m_Keys[n - 1].value;
            int i = 0;
            while (m_Keys[i + 1].time < time) i++;
            Keyframe a = m_Keys[i], b = m_Keys[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float u = (time - a.time) / dt, u2 = u * u, u3 = u2 * u;
            return (2f * u3 - 3f * u2 + 1f) * a.value + (u3 - 2f * u2 + u) * dt * a.outTangent
                 + (-2f * u3 + 3f * u2) * b.value + (u3 - u2) * dt * b.inTangent;
        }

        static float Wrap(float time, float start, float len, WrapMode mode)
        {
            if (len <= 0f) return start;
            switch (mode)
            {
                case WrapMode.Loop: return start + Mathf.Repeat(time - start, len);
                case WrapMode.PingPong: return start + Mathf.PingPong(time - start, len);
                default: return time;
            }
        }
    }

    public enum GradientMode { Blend, Fixed }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientMode mode { get; set; }
        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set { m_ColorKeys = (GradientColorKey[])value.Clone(); Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time)); }
        }
        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set { m_AlphaKeys = (GradientAlphaKey[])value.Clone(); Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time)); }
        }
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = Color.white;
            if (m_ColorKeys.Length > 0)
            {
                int i = 0;
                while (i < m_ColorKeys.Length - 1 && m_ColorKeys[i + 1].time < time) i++;
                var a = m_ColorKeys[i];
                var b = i + 1 < m_ColorKeys.Length ? m_ColorKeys[i + 1] : a;
                if (time <= a.time || i + 1 >= m_ColorKeys.Length) c = a.color;
                else if (mode == GradientMode.Fixed) c = b.color;
                else c = Color.Lerp(a.color, b.color, (time - a.time) / Mathf.Max(1E-06f, b.time - a.time));
            }
            float alpha = 1f;
            if (m_AlphaKeys.Length > 0)
            {
                int i = 0;
                while (i < m_AlphaKeys.Length - 1 && m_AlphaKeys[i + 1].time < time) i++;
                var a = m_AlphaKeys[i];
                var b = i + 1 < m_AlphaKeys.Length ? m_AlphaKeys[i + 1] : a;
                if (time <= a.time || i + 1 >= m_AlphaKeys.Length) alpha = a.alpha;
                else if (mode == GradientMode.Fixed) alpha = b.alpha;
                else alpha = Mathf.Lerp(a.alpha, b.alpha, (time - a.time) / Mathf.Max(1E-06f, b.time - a.time));
            }
            c.a = alpha;
            return c;
        }
    }
}
