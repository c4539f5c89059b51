// Stand-in for UnityEngine's Animator and its state machine. Nothing is animated but the objects a clip shows or hides:
// the host describes a controller in code (AnimatorController: parameters, states with their StateMachineBehaviours,
// length and clip, transitions on a trigger or bool or at the end of a state), and the Animator runs it each frame,
// calling the behaviours as states are entered, stayed in and left.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public enum AnimatorUpdateMode { Normal, UnscaledTime }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
        public int nameHash { get { return Animator.StringToHash(name); } }
    }

    public class Motion : Object
    {
    }

    /// <summary>A clip is a name and a length; sampling poses nothing.</summary>
    public class AnimationClip : Motion
    {
        public float length = 1f;
        public bool isLooping;
        public bool legacy;

        public AnimationClip() { }
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }

        readonly List<(string path, string property, AnimationCurve curve)> curves = new List<(string, string, AnimationCurve)>();

        /// <summary>Keys a property of the object at <paramref name="relativePath"/>; only a GameObject's
        /// "m_IsActive" is played (shown while the curve is above 0.5).</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            curves.Add((relativePath, propertyName, curve));
        }

        public void SampleAnimation(GameObject go, float time)
        {
            foreach (var c in curves)
            {
                var target = string.IsNullOrEmpty(c.path) ? go.transform : go.transform.Find(c.path);
                if (target != null && c.property == "m_IsActive")
                    target.gameObject.SetActive(c.curve.Evaluate(time) > 0.5f);
            }
        }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        internal float m_Weight;
        public AnimationClip clip { get { return m_Clip; } }
        public float weight { get { return m_Weight; } }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal string m_Path;
        internal int m_PathHash;
        internal float m_NormalizedTime;
        internal float m_Length;
        internal float m_Speed;
        internal bool m_Loop;

        public bool IsName(string name) { return name == m_Name || name == m_Path; }
        public int fullPathHash { get { return m_PathHash; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public float speed { get { return m_Speed; } }
        public bool loop { get { return m_Loop; } }
    }

    public class RuntimeAnimatorController : Object
    {
        public virtual AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
        internal virtual AnimatorController Controller { get { return null; } }
    }

    /// <summary>Runs the states of the controller it overrides.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        /// <summary>
        /// animationClips is not overridden here, so an override controller gives an empty array in
        /// this stub. In Unity, it gives the clips of the controller it overrides.
        /// </summary>
        public RuntimeAnimatorController runtimeAnimatorController;

        internal override AnimatorController Controller
        {
            get { return runtimeAnimatorController != null ? runtimeAnimatorController.Controller : null; }
        }
    }

    /// <summary>
    /// The controller the host describes: its parameters, its states (the first added is the default one) and the
    /// transitions between them, from a state or from any state.
    /// </summary>
    public class AnimatorController : RuntimeAnimatorController
    {
        public List<AnimatorControllerParameter> parametersList = new List<AnimatorControllerParameter>();
        public List<AnimatorState> states = new List<AnimatorState>();
        public List<AnimatorTransition> anyStateTransitions = new List<AnimatorTransition>();
        public AnimatorState defaultState;

        internal override AnimatorController Controller { get { return this; } }

        public override AnimationClip[] animationClips
        {
            get
            {
                var clips = new List<AnimationClip>();
                foreach (var s in states)
                    if (s.motion != null && !clips.Contains(s.motion))
                        clips.Add(s.motion);
                return clips.ToArray();
            }
        }

        public AnimatorControllerParameter AddParameter(string name, AnimatorControllerParameterType type)
        {
            var p = new AnimatorControllerParameter { name = name, type = type };
            parametersList.Add(p);
            return p;
        }

        /// <summary>A state that lasts <paramref name="length"/> seconds and runs the given behaviours.</summary>
        public AnimatorState AddState(string name, float length = 1f, params StateMachineBehaviour[] behaviours)
        {
            var s = new AnimatorState { name = name, length = length };
            s.behaviours.AddRange(behaviours);
            states.Add(s);
            if (defaultState == null)
                defaultState = s;
            return s;
        }

        public AnimatorTransition AddAnyStateTransition(AnimatorState destination, string parameter, bool value = true)
        {
            var t = new AnimatorTransition { destination = destination, parameter = parameter, value = value };
            anyStateTransitions.Add(t);
            return t;
        }

        internal AnimatorState Find(int hash)
        {
            foreach (var s in states)
                if (Animator.StringToHash(s.name) == hash || s.fullPathHash == hash)
                    return s;
            return null;
        }
    }

    public class AnimatorState
    {
        public string name;
        /// <summary>Full path used by fullPathHash; "Base Layer." + name when not set.</summary>
        public string path;
        int? m_PathHash;
        public float length = 1f;
        public float speed = 1f;
        public bool loop;
        public AnimationClip motion;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public List<AnimatorTransition> transitions = new List<AnimatorTransition>();

        internal string FullPath { get { return path ?? "Base Layer." + name; } }

        /// <summary>The hash of the full path, unless the host gives the one the game looks for.</summary>
        public int fullPathHash
        {
            get { return m_PathHash ?? Animator.StringToHash(FullPath); }
            set { m_PathHash = value; }
        }

        /// <summary>Leaves for <paramref name="destination"/> (null: exits the state machine) when the trigger is
        /// set or the bool has <paramref name="value"/>; with no parameter, at the end of this state.</summary>
        public AnimatorTransition AddTransition(AnimatorState destination, string parameter = null, bool value = true)
        {
            var t = new AnimatorTransition { destination = destination, parameter = parameter, value = value };
            transitions.Add(t);
            return t;
        }

        public AnimatorTransition AddExitTransition(string parameter = null, bool value = true)
        {
            return AddTransition(null, parameter, value);
        }
    }

    public class AnimatorTransition
    {
        /// <summary>Null leaves the state machine, which then starts again at its default state.</summary>
        public AnimatorState destination;
        /// <summary>A trigger (consumed) or bool parameter; null waits for the end of the state.</summary>
        public string parameter;
        public bool value = true;
        /// <summary>Also waits for the end of the state when a parameter is set.</summary>
        public bool atEnd;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, Animations.AnimatorControllerPlayable controller) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, Animations.AnimatorControllerPlayable controller) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, Animations.AnimatorControllerPlayable controller) { }
    }

    public class Animator : Behaviour, IFrameTick
    {
        /// <summary>What the Animator holds while it runs; kept beside it, so that a copied Animator starts afresh.</summary>
        class Run
        {
            public AnimatorController ctrl;
            public readonly Dictionary<int, float> floats = new Dictionary<int, float>();
            public readonly Dictionary<int, int> ints = new Dictionary<int, int>();
            public readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
            public readonly Dictionary<AnimatorState, StateMachineBehaviour[]> instances = new Dictionary<AnimatorState, StateMachineBehaviour[]>();
            public AnimatorState current;
            public AnimatorState pending;
            public float stateTime;
        }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Animator, Run> runs =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Animator, Run>();

        [SerializeField] RuntimeAnimatorController _controller;
        public float speed = 1f;
        public AnimatorUpdateMode updateMode;

        Run R
        {
            get
            {
                Run r = runs.GetValue(this, a => new Run());
                if (r.ctrl == null && _controller != null && _controller.Controller != null)
                    Setup(r);
                return r;
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _controller; }
            set
            {
                if (ReferenceEquals(_controller, value))
                    return;
                _controller = value;
                runs.Remove(this);
            }
        }

        public static int StringToHash(string name)
        {
            if (name == null)
                return 0;
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        void Setup(Run r)
        {
            r.ctrl = _controller.Controller;
            ResetParameters(r);
            foreach (var s in r.ctrl.states)
            {
                var list = new StateMachineBehaviour[s.behaviours.Count];
                for (int i = 0; i < list.Length; i++)
                    list[i] = Instantiate(s.behaviours[i]);
                r.instances[s] = list;
            }
        }

        static void ResetParameters(Run r)
        {
            r.floats.Clear(); r.ints.Clear(); r.bools.Clear();
            foreach (var p in r.ctrl.parametersList)
            {
                int h = p.nameHash;
                switch (p.type)
                {
                    case AnimatorControllerParameterType.Float: r.floats[h] = p.defaultFloat; break;
                    case AnimatorControllerParameterType.Int: r.ints[h] = p.defaultInt; break;
                    default: r.bools[h] = p.defaultBool; break;
                }
            }
        }

        public AnimatorControllerParameter[] parameters
        {
            get { var c = R.ctrl; return c == null ? new AnimatorControllerParameter[0] : c.parametersList.ToArray(); }
        }

        public int parameterCount { get { var c = R.ctrl; return c == null ? 0 : c.parametersList.Count; } }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var r = R;
            var found = new List<T>();
            if (r.ctrl != null)
                foreach (var s in r.ctrl.states)
                    foreach (var b in r.instances[s])
                        if (b is T)
                            found.Add((T)b);
            return found.ToArray();
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { SetBoolValue(id, true); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { SetBoolValue(id, false); }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { SetBoolValue(id, value); }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; return R.bools.TryGetValue(id, out v) && v; }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value)
        {
            var r = R;
            if (r.floats.ContainsKey(id))
                r.floats[id] = value;
        }
        /// <summary>
        /// In this stub, dampTime and deltaTime are ignored and the value is set at once. In Unity,
        /// this overload moves the parameter gradually toward the value.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; return R.floats.TryGetValue(id, out v) ? v : 0f; }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value)
        {
            var r = R;
            if (r.ints.ContainsKey(id))
                r.ints[id] = value;
        }

        /// <summary>
        /// A parameter the controller does not declare is ignored here without any message, and
        /// SetFloat and SetInteger behave the same way. Unity logs a warning that the parameter
        /// does not exist.
        /// </summary>
        void SetBoolValue(int id, bool value)
        {
            var r = R;
            if (r.bools.ContainsKey(id))
                r.bools[id] = value;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        /// <summary>
        /// In this stub, layer and normalizedTime are ignored: the state is entered from its start
        /// on the next Update. A hash that matches no state does nothing.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var r = R;
            var s = r.ctrl == null ? null : r.ctrl.Find(stateNameHash);
            if (s != null)
                r.pending = s;
        }

        /// <summary>
        /// In this stub there is no blend: both CrossFade overloads only call Play, so the
        /// transition duration and time offset have no effect. In Unity, CrossFade blends from the
        /// current state over the given duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Play(stateName, layer);
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Play(stateHashName, layer);
        }

        /// <summary>Back to the default state and the parameters' default values.</summary>
        public void Rebind()
        {
            var r = R;
            if (r.ctrl == null)
                return;
            ResetParameters(r);
            r.current = null;
            r.pending = null;
        }

        /// <summary>
        /// layerIndex is ignored, since this stub runs a single layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var r = R;
            return Info(r, r.current);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var r = R;
            var clip = r.current == null ? null : r.current.motion;
            if (clip == null)
                return new AnimatorClipInfo[0];
            return new[] { new AnimatorClipInfo { m_Clip = clip, m_Weight = 1f } };
        }

        AnimatorStateInfo Info(Run r, AnimatorState s)
        {
            if (s == null)
                return default(AnimatorStateInfo);
            float len = StateLength(s);
            return new AnimatorStateInfo
            {
                m_Name = s.name,
                m_Path = s.FullPath,
                m_PathHash = s.fullPathHash,
                m_Length = len,
                m_Speed = s.speed,
                m_Loop = s.loop,
                m_NormalizedTime = len > 0f ? r.stateTime / len : 1f
            };
        }

        float StateLength(AnimatorState s)
        {
            var clip = s.motion;
            return clip != null ? clip.length : s.length;
        }

        void OnEnable()
        {
            Rebind();
        }

        void IFrameTick.FrameTick()
        {
            Update(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        /// <summary>Runs the state machine by <paramref name="deltaTime"/> seconds (scaled by speed).</summary>
        public void Update(float deltaTime)
        {
            var r = R;
            if (r.ctrl == null || r.ctrl.defaultState == null)
                return;
            if (r.current == null)
            {
                // Starting: the default state (or the one asked for) is entered and may be left in the same update.
                var first = r.pending ?? r.ctrl.defaultState;
                r.pending = null;
                Enter(r, first);
                if (r.current != first)
                    return;
                deltaTime = 0f;
            }
            else if (r.pending != null)
            {
                var next = r.pending;
                r.pending = null;
                Switch(r, next, false);
                return;
            }
            r.stateTime += deltaTime * speed * r.current.speed;
            var t = Ready(r, r.ctrl.anyStateTransitions, true) ?? Ready(r, r.current.transitions, false);
            if (t != null)
            {
                Switch(r, t.destination ?? r.ctrl.defaultState, t.destination == null);
                return;
            }
            if (r.current.motion != null)
                r.current.motion.SampleAnimation(gameObject, r.stateTime);
            var info = Info(r, r.current);
            foreach (var b in r.instances[r.current])
            {
                b.OnStateUpdate(this, info, 0);
                b.OnStateUpdate(this, info, 0, default(Animations.AnimatorControllerPlayable));
            }
        }

        AnimatorTransition Ready(Run r, List<AnimatorTransition> list, bool anyState)
        {
            bool ended = r.stateTime >= StateLength(r.current);
            foreach (var t in list)
            {
                if (anyState && t.destination == r.current)
                {
                    // Any state does not go back into the state it is in; its trigger is used up.
                    if (t.parameter != null && GetBool(t.parameter) == t.value)
                        Consume(r, t);
                    continue;
                }
                if ((t.parameter == null || t.atEnd) && !ended)
                    continue;
                if (t.parameter == null)
                    return t;
                if (GetBool(t.parameter) == t.value)
                {
                    Consume(r, t);
                    return t;
                }
            }
            return null;
        }

        static void Consume(Run r, AnimatorTransition t)
        {
            int h = StringToHash(t.parameter);
            foreach (var p in r.ctrl.parametersList)
                if (p.type == AnimatorControllerParameterType.Trigger && p.nameHash == h)
                    r.bools[h] = false;
        }

        void Switch(Run r, AnimatorState next, bool exitMachine)
        {
            var old = r.current;
            var info = Info(r, old);
            r.current = null;
            foreach (var b in r.instances[old])
            {
                b.OnStateExit(this, info, 0);
                b.OnStateExit(this, info, 0, default(Animations.AnimatorControllerPlayable));
                if (exitMachine)
                    b.OnStateMachineExit(this, StringToHash("Base Layer"));
            }
            // A behaviour may have destroyed the Animator or swapped its controller while leaving.
            Run now;
            if (this == null || !isActiveAndEnabled || !runs.TryGetValue(this, out now) || now != r || r.current != null)
                return;
            Enter(r, next);
        }

        void Enter(Run r, AnimatorState s)
        {
            r.current = s;
            r.stateTime = 0f;
            var info = Info(r, s);
            foreach (var b in r.instances[s])
            {
                b.OnStateEnter(this, info, 0);
                b.OnStateEnter(this, info, 0, default(Animations.AnimatorControllerPlayable));
            }
        }
    }

}
