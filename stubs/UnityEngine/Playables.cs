// Stand-in for UnityEngine.Playables: graphs of playables with their inputs, weights, time and behaviours, and the
// PlayableDirector that builds a graph from its playable asset (a TimelineAsset, see Timeline.cs) and evaluates it as
// the frame loop's time advances. Nothing is rendered or animated; the behaviours do the work.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing, Delayed }
    public enum DirectorWrapMode { Hold, Loop, None }

    /// <summary>
    /// Only weight and deltaTime are carried here; Unity's FrameData also reports values such as
    /// the frame id, the evaluation type and the effective speed.
    /// </summary>
    public struct FrameData
    {
        internal float m_Weight;
        internal float m_DeltaTime;

        public float weight { get { return m_Weight; } }
        public float deltaTime { get { return m_DeltaTime; } }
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
        public bool playing;
        public bool destroyed;
        public object resolver;
    }

    internal class OutputData
    {
        public Type type;
        public PlayableNode source;
        public Object target;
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
        /// <summary>
        /// This is private here and is reached only through ConnectInput and AddInput; Unity makes
        /// SetInputCount public.
        /// </summary>
        static void SetInputCount<U>(this U playable, int value) where U : struct, IPlayable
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
            // The source's output port is ignored: the whole source node becomes the input, unlike
            // Unity, where a playable can have several outputs.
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
        public static void Play<U>(this U playable) where U : struct, IPlayable { N(playable).state = PlayState.Playing; }
        public static void Pause<U>(this U playable) where U : struct, IPlayable { N(playable).state = PlayState.Paused; }
    }

    public struct PlayableGraph
    {
        internal GraphData data;
        internal PlayableGraph(GraphData data) { this.data = data; }

        public static PlayableGraph Create() { return new PlayableGraph(new GraphData()); }
        /// <summary>
        /// The name is ignored here; in Unity it labels the graph for debugging tools.
        /// </summary>
        public static PlayableGraph Create(string name) { return Create(); }

        public bool IsValid() { return data != null && !data.destroyed; }
        /// <summary>The director that plays the graph (null for a graph made by hand).</summary>
        public object GetResolver() { return data?.resolver; }
        public bool IsPlaying() { return IsValid() && data.playing; }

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
            // This always reports success here; Unity returns false when the connection cannot be
            // made.
            destination.ConnectInput(destinationInputPort, source, sourceOutputPort);
            return true;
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

        public PlayableOutput GetOutputByType<T>(int index) where T : struct, IPlayableOutput
        {
            foreach (var o in data.outputs)
                if (o.type == typeof(T) && index-- == 0)
                    return new PlayableOutput(o);
            return PlayableOutput.Null;
        }

        internal OutputData AddOutput(Type type, Object target)
        {
            var o = new OutputData { type = type, target = target };
            data.outputs.Add(o);
            return o;
        }

        /// <summary>
        /// Here playing only raises OnGraphStart: the graph never advances its own time or calls
        /// PrepareFrame or ProcessFrame, which Unity does each frame for a playing graph. In this
        /// stub the PlayableDirector drives evaluation.
        /// </summary>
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
    }

    public static class PlayableOutputExtensions
    {
        public static void SetSourcePlayable<U, V>(this U output, V value) where U : struct, IPlayableOutput where V : struct, IPlayable
        {
            output.GetHandle().data.source = value.GetHandle().node;
        }
        public static float GetWeight<U>(this U output) where U : struct, IPlayableOutput { return output.GetHandle().data.weight; }
        public static void SetWeight<U>(this U output, float value) where U : struct, IPlayableOutput { output.GetHandle().data.weight = value; }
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
        public bool playOnAwake = true;

        readonly Dictionary<Object, Object> bindings = new Dictionary<Object, Object>();
        [NonSerialized] PlayableGraph graph;
        [NonSerialized] Timeline.TimelineAsset.Evaluator evaluator;
        [NonSerialized] double m_Time;
        [NonSerialized] bool playing;

        public PlayableAsset playableAsset
        {
            get { return m_PlayableAsset; }
            set
            {
                if (ReferenceEquals(m_PlayableAsset, value))
                    return;
                DestroyGraph();
                m_PlayableAsset = value;
            }
        }

        public PlayableGraph playableGraph { get { return graph; } }
        public PlayState state { get { return playing && graph.IsValid() ? PlayState.Playing : PlayState.Paused; } }
        public double duration { get { return m_PlayableAsset == null ? 0.0 : Finite(m_PlayableAsset.duration); } }

        public double time
        {
            get { return m_Time; }
            set { m_Time = value; }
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

        /// <summary>Only timelines are played: their tracks make the graph.</summary>
        void BuildGraph()
        {
            // Unity calls CreatePlayable on any PlayableAsset, but here only a TimelineAsset gets
            // content. Any other asset leaves an empty graph and no evaluator, so FrameTick
            // returns at once and time never moves.
            graph = PlayableGraph.Create();
            graph.data.resolver = this;
            var timeline = m_PlayableAsset as Timeline.TimelineAsset;
            if (timeline != null)
                evaluator = new Timeline.TimelineAsset.Evaluator(this, timeline, graph);
        }

        void DestroyGraph()
        {
            if (graph.IsValid())
                graph.Destroy();
            graph = default(PlayableGraph);
            evaluator = null;
            playing = false;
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
        }

        public void Pause()
        {
            if (!playing)
                return;
            playing = false;
            if (evaluator != null)
                evaluator.SetPlaying(false);
            graph.Stop();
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

        /// <summary>Stops, drops the graph and goes back to the start.</summary>
        public void Stop()
        {
            if (evaluator != null)
                evaluator.SetPlaying(false);
            DestroyGraph();
            m_Time = 0;
        }

        void IFrameTick.FrameTick()
        {
            if (!playing || evaluator == null)
                return;
            // This always uses scaled game time; Unity's director can also run on unscaled time,
            // on the audio clock or by manual updates.
            float dt = Time.deltaTime;
            Advance(dt * evaluator.root.GetSpeed(), dt);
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
            evaluator.Evaluate(m_Time, dt);
        }
    }
}
