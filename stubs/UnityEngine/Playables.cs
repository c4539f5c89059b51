// Stand-in for UnityEngine.Playables: graphs of playables with their inputs, weights, time and behaviours, and the
// PlayableDirector that builds a graph from its playable asset (a TimelineAsset, see Timeline.cs) and evaluates it as
// the frame loop's time advances. Nothing is rendered or animated; the behaviours do the work.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing, Delayed }
    public enum DirectorWrapMode { Hold, Loop, None }
    public enum DirectorUpdateMode { DSPClock, GameTime, UnscaledGameTime, Manual }

    public struct FrameData
    {
        internal float m_Weight;
        internal float m_DeltaTime;
        internal int m_FrameId;
        internal PlayState m_State;
        internal bool m_Seek;

        public float weight { get { return m_Weight; } }
        public float effectiveWeight { get { return m_Weight; } }
        public float deltaTime { get { return m_DeltaTime; } }
        public ulong frameId { get { return (ulong)m_FrameId; } }
        public double effectiveSpeed { get { return 1.0; } }
        public PlayState effectivePlayState { get { return m_State; } }
        public bool seekOccurred { get { return m_Seek; } }
    }

    /// <summary>One node of a graph: its behaviour, inputs and their weights, time, duration and speed.</summary>
    internal class PlayableNode
    {
        public GraphData graph;
        public PlayableBehaviour behaviour;
        public readonly List<PlayableNode> inputs = new List<PlayableNode>();
        public readonly List<float> weights = new List<float>();
        public double time;
        public double duration = double.MaxValue;
        public double speed = 1.0;
        public PlayState state = PlayState.Playing;
        public bool destroyed;
    }

    internal class GraphData
    {
        public readonly List<PlayableNode> nodes = new List<PlayableNode>();
        public readonly List<OutputData> outputs = new List<OutputData>();
        public string name;
        public bool playing;
        public bool destroyed;
        public PlayableDirector director;
    }

    internal class OutputData
    {
        public Type type;
        public string name;
        public PlayableNode source;
        public Object target;
        public object userData;
        public float weight = 1f;
    }

    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    public struct PlayableHandle
    {
        internal PlayableNode node;
        internal PlayableHandle(PlayableNode node) { this.node = node; }
        public bool IsValid() { return node != null && !node.destroyed; }
    }

    public interface IPlayableBehaviour
    {
        void OnGraphStart(Playable playable);
        void OnGraphStop(Playable playable);
        void OnPlayableCreate(Playable playable);
        void OnPlayableDestroy(Playable playable);
        void OnBehaviourPlay(Playable playable, FrameData info);
        void OnBehaviourPause(Playable playable, FrameData info);
        void PrepareFrame(Playable playable, FrameData info);
        void ProcessFrame(Playable playable, FrameData info, object playerData);
    }

    [Serializable]
    public abstract class PlayableBehaviour : IPlayableBehaviour, ICloneable
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void OnGraphStop(Playable playable) { }
        public virtual void OnPlayableCreate(Playable playable) { }
        public virtual void OnPlayableDestroy(Playable playable) { }
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
        public virtual void PrepareFrame(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
        public virtual object Clone() { return MemberwiseClone(); }
    }

    public struct Playable : IPlayable, IEquatable<Playable>
    {
        internal PlayableNode node;
        internal Playable(PlayableNode node) { this.node = node; }

        public static Playable Null { get { return new Playable(null); } }

        public static Playable Create(PlayableGraph graph, int inputCount = 0)
        {
            return new Playable(graph.NewNode(null, inputCount));
        }

        public PlayableHandle GetHandle() { return new PlayableHandle(node); }
        public bool Equals(Playable other) { return node == other.node; }
        public override bool Equals(object obj) { return obj is Playable && Equals((Playable)obj); }
        public override int GetHashCode() { return node == null ? 0 : node.GetHashCode(); }
        public static bool operator ==(Playable a, Playable b) { return a.node == b.node; }
        public static bool operator !=(Playable a, Playable b) { return a.node != b.node; }

        public Type GetPlayableType() { return node == null || node.behaviour == null ? null : node.behaviour.GetType(); }
    }

    public struct ScriptPlayable<T> : IPlayable, IEquatable<ScriptPlayable<T>> where T : class, IPlayableBehaviour, new()
    {
        internal PlayableNode node;
        internal ScriptPlayable(PlayableNode node) { this.node = node; }

        public static ScriptPlayable<T> Null { get { return new ScriptPlayable<T>(null); } }

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return Make(graph, new T(), inputCount);
        }

        /// <summary>The behaviour is a copy of <paramref name="template"/>.</summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            T behaviour = template == null ? new T() : (T)((ICloneable)template).Clone();
            return Make(graph, behaviour, inputCount);
        }

        static ScriptPlayable<T> Make(PlayableGraph graph, T behaviour, int inputCount)
        {
            var node = graph.NewNode(behaviour as PlayableBehaviour, inputCount);
            var p = new ScriptPlayable<T>(node);
            behaviour.OnPlayableCreate(new Playable(node));
            return p;
        }

        public T GetBehaviour() { return node == null ? null : node.behaviour as T; }
        public PlayableHandle GetHandle() { return new PlayableHandle(node); }
        public bool Equals(ScriptPlayable<T> other) { return node == other.node; }

        public static implicit operator Playable(ScriptPlayable<T> playable) { return new Playable(playable.node); }

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            if (playable.node != null && playable.node.behaviour != null && !(playable.node.behaviour is T))
                throw new InvalidCastException("Incompatible playable cast: " + playable.node.behaviour.GetType() + " to " + typeof(T));
            return new ScriptPlayable<T>(playable.node);
        }
    }

    /// <summary>Members shared by every playable.</summary>
    public static class PlayableExtensions
    {
        static PlayableNode N<U>(U p) where U : struct, IPlayable { return p.GetHandle().node; }

        public static bool IsValid<U>(this U playable) where U : struct, IPlayable { return playable.GetHandle().IsValid(); }
        public static bool IsNull<U>(this U playable) where U : struct, IPlayable { return N(playable) == null; }
        public static PlayableGraph GetGraph<U>(this U playable) where U : struct, IPlayable { return new PlayableGraph(N(playable).graph); }
        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable { return N(playable).inputs.Count; }
        public static void SetInputCount<U>(this U playable, int value) where U : struct, IPlayable
        {
            var n = N(playable);
            while (n.inputs.Count < value) { n.inputs.Add(null); n.weights.Add(0f); }
            while (n.inputs.Count > value) { n.inputs.RemoveAt(n.inputs.Count - 1); n.weights.RemoveAt(n.weights.Count - 1); }
        }
        public static Playable GetInput<U>(this U playable, int inputPort) where U : struct, IPlayable
        {
            var n = N(playable);
            return new Playable(inputPort >= 0 && inputPort < n.inputs.Count ? n.inputs[inputPort] : null);
        }
        public static float GetInputWeight<U>(this U playable, int inputIndex) where U : struct, IPlayable
        {
            var n = N(playable);
            return inputIndex >= 0 && inputIndex < n.weights.Count ? n.weights[inputIndex] : 0f;
        }
        public static void SetInputWeight<U>(this U playable, int inputIndex, float weight) where U : struct, IPlayable
        {
            N(playable).weights[inputIndex] = weight;
        }
        public static void ConnectInput<U, V>(this U playable, int inputIndex, V sourcePlayable, int sourceOutputIndex, float weight = 0f)
            where U : struct, IPlayable where V : struct, IPlayable
        {
            var n = N(playable);
            if (inputIndex >= n.inputs.Count)
                playable.SetInputCount(inputIndex + 1);
            n.inputs[inputIndex] = N(sourcePlayable);
            n.weights[inputIndex] = weight;
        }
        public static int AddInput<U, V>(this U playable, V sourcePlayable, int sourceOutputIndex, float weight = 0f)
            where U : struct, IPlayable where V : struct, IPlayable
        {
            int i = N(playable).inputs.Count;
            playable.ConnectInput(i, sourcePlayable, sourceOutputIndex, weight);
            return i;
        }
        public static double GetTime<U>(this U playable) where U : struct, IPlayable { return N(playable).time; }
        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable { N(playable).time = value; }
        public static double GetDuration<U>(this U playable) where U : struct, IPlayable { return N(playable).duration; }
        public static void SetDuration<U>(this U playable, double value) where U : struct, IPlayable { N(playable).duration = value; }
        public static double GetSpeed<U>(this U playable) where U : struct, IPlayable { return N(playable).speed; }
        public static void SetSpeed<U>(this U playable, double value) where U : struct, IPlayable { N(playable).speed = value; }
        public static PlayState GetPlayState<U>(this U playable) where U : struct, IPlayable { return N(playable).state; }
        public static void Play<U>(this U playable) where U : struct, IPlayable { N(playable).state = PlayState.Playing; }
        public static void Pause<U>(this U playable) where U : struct, IPlayable { N(playable).state = PlayState.Paused; }
        public static bool IsDone<U>(this U playable) where U : struct, IPlayable
        {
            var n = N(playable);
            return n.time >= n.duration;
        }
        public static void Destroy<U>(this U playable) where U : struct, IPlayable { new PlayableGraph(N(playable).graph).DestroyNode(N(playable)); }
    }

    public struct PlayableGraph
    {
        internal GraphData data;
        internal PlayableGraph(GraphData data) { this.data = data; }

        public static PlayableGraph Create() { return Create(null); }
        public static PlayableGraph Create(string name) { return new PlayableGraph(new GraphData { name = name }); }

        public bool IsValid() { return data != null && !data.destroyed; }
        public bool IsPlaying() { return IsValid() && data.playing; }
        public string GetEditorName() { return data == null ? null : data.name; }
        public PlayableDirector GetResolver() { return data == null ? null : data.director; }

        internal PlayableNode NewNode(PlayableBehaviour behaviour, int inputCount)
        {
            var node = new PlayableNode { graph = data, behaviour = behaviour };
            for (int i = 0; i < inputCount; i++) { node.inputs.Add(null); node.weights.Add(0f); }
            data.nodes.Add(node);
            return node;
        }

        public bool Connect<U, V>(U source, int sourceOutputPort, V destination, int destinationInputPort)
            where U : struct, IPlayable where V : struct, IPlayable
        {
            destination.ConnectInput(destinationInputPort, source, sourceOutputPort);
            return true;
        }

        public void Disconnect<U>(U input, int inputPort) where U : struct, IPlayable
        {
            var n = input.GetHandle().node;
            n.inputs[inputPort] = null;
        }

        public int GetRootPlayableCount()
        {
            int count = 0;
            foreach (var n in data.nodes)
                if (IsRoot(n))
                    count++;
            return count;
        }

        public Playable GetRootPlayable(int index)
        {
            foreach (var n in data.nodes)
                if (IsRoot(n) && index-- == 0)
                    return new Playable(n);
            return Playable.Null;
        }

        bool IsRoot(PlayableNode n)
        {
            if (n.destroyed)
                return false;
            foreach (var other in data.nodes)
                if (!other.destroyed && other.inputs.Contains(n))
                    return false;
            return true;
        }

        public int GetPlayableCount() { return data.nodes.Count; }
        public int GetOutputCount() { return data.outputs.Count; }

        public PlayableOutput GetOutput(int index)
        {
            return index >= 0 && index < data.outputs.Count ? new PlayableOutput(data.outputs[index]) : PlayableOutput.Null;
        }

        public int GetOutputCountByType<T>() where T : struct, IPlayableOutput
        {
            int count = 0;
            foreach (var o in data.outputs)
                if (o.type == typeof(T))
                    count++;
            return count;
        }

        public PlayableOutput GetOutputByType<T>(int index) where T : struct, IPlayableOutput
        {
            foreach (var o in data.outputs)
                if (o.type == typeof(T) && index-- == 0)
                    return new PlayableOutput(o);
            return PlayableOutput.Null;
        }

        internal OutputData AddOutput(Type type, string name, Object target)
        {
            var o = new OutputData { type = type, name = name, target = target };
            data.outputs.Add(o);
            return o;
        }

        public void Play()
        {
            if (!IsValid() || data.playing)
                return;
            data.playing = true;
            foreach (var n in data.nodes.ToArray())
                if (n.behaviour != null && !n.destroyed)
                    n.behaviour.OnGraphStart(new Playable(n));
        }

        public void Stop()
        {
            if (!IsValid() || !data.playing)
                return;
            data.playing = false;
            foreach (var n in data.nodes.ToArray())
                if (n.behaviour != null && !n.destroyed)
                    n.behaviour.OnGraphStop(new Playable(n));
        }

        /// <summary>Advances the playing nodes of the outputs by <paramref name="deltaTime"/> and processes them.</summary>
        public void Evaluate(float deltaTime = 0f)
        {
            if (!IsValid())
                return;
            foreach (var o in data.outputs.ToArray())
                if (o.source != null)
                    Process(o.source, deltaTime, o.weight, o.userData ?? o.target);
        }

        static void Process(PlayableNode n, float deltaTime, float weight, object playerData)
        {
            if (n == null || n.destroyed || n.state != PlayState.Playing)
                return;
            n.time += deltaTime * n.speed;
            var info = new FrameData { m_Weight = weight, m_DeltaTime = deltaTime, m_FrameId = Time.frameCount, m_State = PlayState.Playing };
            if (n.behaviour != null)
            {
                n.behaviour.PrepareFrame(new Playable(n), info);
                n.behaviour.ProcessFrame(new Playable(n), info, playerData);
            }
            for (int i = 0; i < n.inputs.Count; i++)
                Process(n.inputs[i], deltaTime, n.weights[i], playerData);
        }

        internal void DestroyNode(PlayableNode n)
        {
            if (n.destroyed)
                return;
            n.destroyed = true;
            if (n.behaviour != null)
                n.behaviour.OnPlayableDestroy(new Playable(n));
        }

        public void Destroy()
        {
            if (!IsValid())
                return;
            Stop();
            foreach (var n in data.nodes.ToArray())
                DestroyNode(n);
            data.destroyed = true;
        }
    }

    public interface IPlayableOutput
    {
        PlayableOutputHandle GetHandle();
    }

    public struct PlayableOutputHandle
    {
        internal OutputData data;
        public bool IsValid() { return data != null; }
    }

    public struct PlayableOutput : IPlayableOutput
    {
        internal OutputData data;
        internal PlayableOutput(OutputData data) { this.data = data; }
        public static PlayableOutput Null { get { return new PlayableOutput(null); } }
        public PlayableOutputHandle GetHandle() { return new PlayableOutputHandle { data = data }; }
        public bool IsOutputValid() { return data != null; }
        public bool IsOutputNull() { return data == null; }
    }

    public struct ScriptPlayableOutput : IPlayableOutput
    {
        internal OutputData data;
        public static ScriptPlayableOutput Create(PlayableGraph graph, string name)
        {
            return new ScriptPlayableOutput { data = graph.AddOutput(typeof(ScriptPlayableOutput), name, null) };
        }
        public PlayableOutputHandle GetHandle() { return new PlayableOutputHandle { data = data }; }
        public static implicit operator PlayableOutput(ScriptPlayableOutput output) { return new PlayableOutput(output.data); }
        public static explicit operator ScriptPlayableOutput(PlayableOutput output) { return new ScriptPlayableOutput { data = output.data }; }
    }

    public static class PlayableOutputExtensions
    {
        public static bool IsOutputValid<U>(this U output) where U : struct, IPlayableOutput { return output.GetHandle().data != null; }
        public static Playable GetSourcePlayable<U>(this U output) where U : struct, IPlayableOutput { return new Playable(output.GetHandle().data.source); }
        public static void SetSourcePlayable<U, V>(this U output, V value) where U : struct, IPlayableOutput where V : struct, IPlayable
        {
            output.GetHandle().data.source = value.GetHandle().node;
        }
        public static void SetSourcePlayable<U, V>(this U output, V value, int port) where U : struct, IPlayableOutput where V : struct, IPlayable
        {
            output.SetSourcePlayable(value);
        }
        public static float GetWeight<U>(this U output) where U : struct, IPlayableOutput { return output.GetHandle().data.weight; }
        public static void SetWeight<U>(this U output, float value) where U : struct, IPlayableOutput { output.GetHandle().data.weight = value; }
        public static object GetUserData<U>(this U output) where U : struct, IPlayableOutput { return output.GetHandle().data.userData; }
        public static void SetUserData<U>(this U output, Object value) where U : struct, IPlayableOutput { output.GetHandle().data.userData = value; }
        public static Object GetReferenceObject<U>(this U output) where U : struct, IPlayableOutput { return output.GetHandle().data.target; }
        public static void SetReferenceObject<U>(this U output, Object value) where U : struct, IPlayableOutput { output.GetHandle().data.target = value; }
    }

    public interface IPlayableAsset
    {
        double duration { get; }
        Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
        /// <summary>Unknown by default: a clip made from it lasts as long as the host says.</summary>
        public virtual double duration { get { return double.PositiveInfinity; } }
    }

    /// <summary>Receives the properties a track drives in the editor; nothing is recorded at run time.</summary>
    public interface IPropertyCollector
    {
        void PushActiveGameObject(GameObject gameObject);
        void PopActiveGameObject();
        void AddFromName<T>(GameObject obj, string name) where T : Component;
        void AddFromName(string name);
    }

    /// <summary>
    /// Plays a playable asset: builds its graph on Play, advances its time each frame by the frame loop's time (scaled
    /// by the root playable's speed), evaluates it, and at the end holds, loops or stops as its wrap mode says.
    /// </summary>
    public class PlayableDirector : Behaviour, IFrameTick
    {
        [SerializeField] PlayableAsset m_PlayableAsset;
        public DirectorWrapMode extrapolationMode = DirectorWrapMode.Hold;
        public DirectorUpdateMode timeUpdateMode = DirectorUpdateMode.GameTime;
        public bool playOnAwake;
        public double initialTime;

        readonly Dictionary<Object, Object> bindings = new Dictionary<Object, Object>();
        [NonSerialized] PlayableGraph graph;
        [NonSerialized] Timeline.TimelineAsset.Evaluator evaluator;
        [NonSerialized] double m_Time;
        [NonSerialized] bool playing;

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        public PlayableAsset playableAsset
        {
            get { return m_PlayableAsset; }
            set
            {
                if (ReferenceEquals(m_PlayableAsset, value))
                    return;
                bool wasPlaying = playing;
                DestroyGraph();
                m_PlayableAsset = value;
                if (wasPlaying)
                    stopped?.Invoke(this);
            }
        }

        public PlayableGraph playableGraph { get { return graph; } }
        public PlayState state { get { return playing && graph.IsValid() ? PlayState.Playing : PlayState.Paused; } }
        public double duration { get { return m_PlayableAsset == null ? 0.0 : Finite(m_PlayableAsset.duration); } }

        public double time
        {
            get { return m_Time; }
            set
            {
                m_Time = value;
                if (evaluator != null)
                    evaluator.Seek();
            }
        }

        static double Finite(double d) { return double.IsInfinity(d) || double.IsNaN(d) ? 0.0 : d; }

        void Awake()
        {
            if (playOnAwake && m_PlayableAsset != null)
                Play();
        }

        void OnDestroy()
        {
            DestroyGraph();
        }

        public void SetGenericBinding(Object key, Object value)
        {
            if (key == null)
                return;
            bindings[key] = value;
            if (evaluator != null)
                evaluator.Rebind();
        }

        public Object GetGenericBinding(Object key)
        {
            Object v;
            return key != null && bindings.TryGetValue(key, out v) ? v : null;
        }

        public void ClearGenericBinding(Object key)
        {
            if (key != null)
                bindings.Remove(key);
        }

        public void RebuildGraph()
        {
            DestroyGraph();
            BuildGraph();
        }

        void BuildGraph()
        {
            graph = PlayableGraph.Create(name);
            graph.data.director = this;
            var timeline = m_PlayableAsset as Timeline.TimelineAsset;
            if (timeline != null)
            {
                evaluator = new Timeline.TimelineAsset.Evaluator(this, timeline, graph);
            }
            else if (m_PlayableAsset != null)
            {
                var root = m_PlayableAsset.CreatePlayable(graph, gameObject);
                var output = ScriptPlayableOutput.Create(graph, m_PlayableAsset.name);
                output.SetSourcePlayable(root);
            }
        }

        void DestroyGraph()
        {
            if (graph.IsValid())
                graph.Destroy();
            graph = default(PlayableGraph);
            evaluator = null;
            playing = false;
        }

        public void Play(PlayableAsset asset)
        {
            playableAsset = asset;
            Play();
        }

        public void Play(PlayableAsset asset, DirectorWrapMode mode)
        {
            extrapolationMode = mode;
            Play(asset);
        }

        public void Play()
        {
            if (m_PlayableAsset == null)
                return;
            if (!graph.IsValid())
                BuildGraph();
            if (playing)
                return;
            playing = true;
            graph.Play();
            if (evaluator != null)
                evaluator.SetPlaying(true);
            played?.Invoke(this);
        }

        public void Pause()
        {
            if (!playing)
                return;
            playing = false;
            if (evaluator != null)
                evaluator.SetPlaying(false);
            graph.Stop();
            paused?.Invoke(this);
        }

        public void Resume()
        {
            if (playing || !graph.IsValid())
            {
                Play();
                return;
            }
            playing = true;
            graph.Play();
            if (evaluator != null)
                evaluator.SetPlaying(true);
        }

        public void Stop()
        {
            bool had = graph.IsValid();
            if (evaluator != null)
                evaluator.SetPlaying(false);
            DestroyGraph();
            m_Time = initialTime;
            if (had)
                stopped?.Invoke(this);
        }

        /// <summary>Evaluates the graph at the current time without advancing it.</summary>
        public void Evaluate()
        {
            if (!graph.IsValid())
                BuildGraph();
            if (evaluator != null)
                evaluator.Evaluate(m_Time, 0f);
            else
                graph.Evaluate(0f);
        }

        public void DeferredEvaluate() { Evaluate(); }

        void IFrameTick.FrameTick()
        {
            if (!playing || !graph.IsValid() || timeUpdateMode == DirectorUpdateMode.Manual)
                return;
            float dt = timeUpdateMode == DirectorUpdateMode.UnscaledGameTime ? Time.unscaledDeltaTime : Time.deltaTime;
            Playable root = evaluator != null ? evaluator.root : Playable.Null;
            double speed = root.IsNull() ? 1.0 : root.GetSpeed();
            Advance(dt * speed, dt);
        }

        void Advance(double step, float dt)
        {
            m_Time += step;
            double end = duration;
            if (m_Time >= end)
            {
                switch (extrapolationMode)
                {
                    case DirectorWrapMode.Loop:
                        m_Time = end > 0 ? m_Time % end : 0;
                        if (evaluator != null)
                            evaluator.Seek();
                        break;
                    case DirectorWrapMode.Hold:
                        m_Time = end;
                        break;
                    default:
                        m_Time = end;
                        Run(dt);
                        Stop();
                        return;
                }
            }
            Run(dt);
        }

        void Run(float dt)
        {
            if (evaluator != null)
                evaluator.Evaluate(m_Time, dt);
            else
                graph.Evaluate(dt);
        }
    }
}
