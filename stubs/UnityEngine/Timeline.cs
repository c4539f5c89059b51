// Stand-in for UnityEngine.Timeline: a TimelineAsset holds tracks (in groups) and their clips, which the host builds in
// code (CreateTrack, CreateClip, then start/duration/eases). A PlayableDirector playing it gets one mixer per output
// track (CreateTrackMixer) with one input per clip (the clip asset's CreatePlayable); as time advances each clip's
// weight follows its start, end and eases, clips entering and leaving call OnBehaviourPlay/OnBehaviourPause, and the
// mixer and the active clips get ProcessFrame with the track's binding as player data.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps { None = 0, Looping = 1, Extrapolation = 2, ClipIn = 4, SpeedMultiplier = 8, Blending = 16, All = ~0 }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public readonly Type inspectedType;
        public TrackClipTypeAttribute(Type clipClass) { inspectedType = clipClass; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public readonly Type type;
        public TrackBindingTypeAttribute(Type type) { this.type = type; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public Color color { get; private set; }
        public TrackColorAttribute(float r, float g, float b) { color = new Color(r, g, b); }
    }

    public class TimelineClip
    {
        public double start;
        public double duration;
        public double easeInDuration;
        public double easeOutDuration;
        public Object asset;

        public double end { get { return start + duration; } }

        public ClipCaps clipCaps
        {
            get { var a = asset as ITimelineClipAsset; return a == null ? ClipCaps.None : a.clipCaps; }
        }

        /// <summary>The weight inside the clip: rising over the ease in, falling over the ease out.</summary>
        internal float Weight(double time)
        {
            // Eases are linear ramps here, so with start 2 and easeInDuration 1 the weight at time
            // 2.5 is 0.5, whereas Unity shapes eases with the clip's mix-in and mix-out curves;
            // blends between overlapping clips are not modelled.
            double w = 1.0;
            if (easeInDuration > 0 && time < start + easeInDuration)
                w = (time - start) / easeInDuration;
            if (easeOutDuration > 0 && time > end - easeOutDuration)
                w = Math.Min(w, (end - time) / easeOutDuration);
            return (float)Math.Max(0.0, Math.Min(1.0, w));
        }

        internal bool Contains(double time) { return time >= start && time <= end; }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        internal List<TimelineClip> m_Clips = new List<TimelineClip>();
        internal List<TrackAsset> m_Children = new List<TrackAsset>();
        internal PlayableAsset m_Parent;
        internal TimelineAsset m_Timeline;
        public bool muted;

        public PlayableAsset parent { get { return m_Parent; } }
        public TimelineAsset timelineAsset { get { return m_Timeline; } }
        public double start { get { double s = double.MaxValue; foreach (var c in m_Clips) s = Math.Min(s, c.start); return m_Clips.Count == 0 ? 0 : s; } }
        public double end { get { double e = 0; foreach (var c in m_Clips) e = Math.Max(e, c.end); return e; } }
        public override double duration { get { return end - start; } }

        public IEnumerable<TimelineClip> GetClips() { return m_Clips.ToArray(); }

        /// <summary>Adds a clip with a new asset of type <typeparamref name="T"/> after the last clip; its length is the
        /// asset's duration when it has one.</summary>
        public TimelineClip CreateClip<T>() where T : ScriptableObject, IPlayableAsset
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = typeof(T).Name;
            return CreateClip(asset, asset.duration, end, 0);
        }

        public TimelineClip CreateClip(PlayableAsset asset, double start, double duration)
        {
            return CreateClip(asset, asset.duration, start, duration);
        }

        TimelineClip CreateClip(ScriptableObject asset, double assetDuration, double start, double duration)
        {
            if (duration <= 0)
            {
                double d = assetDuration;
                duration = double.IsInfinity(d) || double.IsNaN(d) || d <= 0 ? 5.0 : d;
            }
            var clip = new TimelineClip { asset = asset, start = start, duration = duration };
            m_Clips.Add(clip);
            return clip;
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return Playable.Create(graph, inputCount);
        }

        protected virtual Playable CreatePlayable(PlayableGraph graph, GameObject gameObject, TimelineClip clip)
        {
            var asset = clip.asset as IPlayableAsset;
            return asset == null ? Playable.Create(graph) : asset.CreatePlayable(graph, gameObject);
        }

        internal Playable CreateClipPlayable(PlayableGraph graph, GameObject go, TimelineClip clip)
        {
            return CreatePlayable(graph, go, clip);
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            return Playable.Null;
        }

        /// <summary>
        /// Does nothing in this stub, whereas Unity's gathers the track's and its clips' animated
        /// properties and calls GatherProperties on clip assets that implement IPropertyPreview.
        /// </summary>
        public virtual void GatherProperties(PlayableDirector director, IPropertyCollector driver)
        {
        }

        /// <summary>The type the track binds to, from its TrackBindingType attribute.</summary>
        internal Type BindingType
        {
            get
            {
                var attrs = (TrackBindingTypeAttribute[])GetType().GetCustomAttributes(typeof(TrackBindingTypeAttribute), true);
                return attrs.Length > 0 ? attrs[0].type : null;
            }
        }
    }

    public class GroupTrack : TrackAsset
    {
    }

    [TrackBindingType(typeof(Animator))]
    public class AnimationTrack : TrackAsset
    {
    }

    /// <summary>Keeps the bound GameObject active while one of its clips plays, inactive outside them.</summary>
    [TrackBindingType(typeof(GameObject))]
    [TrackClipType(typeof(ActivationPlayableAsset))]
    public class ActivationTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return ScriptPlayable<ActivationMixer>.Create(graph, inputCount);
        }

        internal class ActivationMixer : PlayableBehaviour
        {
            public override void ProcessFrame(Playable playable, FrameData info, object playerData)
            {
                var go = playerData as GameObject;
                if (go == null)
                    return;
                bool on = false;
                for (int i = 0; i < playable.GetInputCount(); i++)
                    on |= playable.GetInputWeight(i) > 0f;
                if (go.activeSelf != on)
                    go.SetActive(on);
            }
        }
    }

    public class ActivationPlayableAsset : PlayableAsset, ITimelineClipAsset
    {
        public ClipCaps clipCaps { get { return ClipCaps.None; } }
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) { return Playable.Create(graph); }
    }

    public class TimelineAsset : PlayableAsset
    {
        [Serializable]
        public class EditorSettings
        {
            public float fps = 60f;
        }

        List<TrackAsset> m_Tracks = new List<TrackAsset>();
        public EditorSettings editorSettings = new EditorSettings();

        /// <summary>Up to the end of its last clip.</summary>
        public override double duration
        {
            get
            {
                double e = 0;
                foreach (var t in GetOutputTracks())
                    e = Math.Max(e, t.end);
                return e;
            }
        }

        /// <summary>Adds a track at the root (<paramref name="parent"/> null) or in a group track.</summary>
        public T CreateTrack<T>(TrackAsset parent, string name) where T : TrackAsset, new()
        {
            var track = ScriptableObject.CreateInstance<T>();
            track.name = name;
            track.m_Timeline = this;
            track.m_Parent = parent != null ? (PlayableAsset)parent : this;
            if (parent != null)
                parent.m_Children.Add(track);
            else
                m_Tracks.Add(track);
            return track;
        }


        /// <summary>Every track but the groups, in order, groups opened.</summary>
        public IEnumerable<TrackAsset> GetOutputTracks()
        {
            var list = new List<TrackAsset>();
            Collect(m_Tracks, list);
            return list;
        }

        static void Collect(List<TrackAsset> tracks, List<TrackAsset> into)
        {
            foreach (var t in tracks)
            {
                if (!(t is GroupTrack))
                    into.Add(t);
                Collect(t.m_Children, into);
            }
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            return Playable.Create(graph);
        }

        /// <summary>Runs a timeline in a director's graph.</summary>
        internal class Evaluator
        {
            class TrackRun
            {
                public TrackAsset track;
                public Playable mixer;
                public TimelineClip[] clips;
                public Playable[] playables;
                public bool[] active;
                public OutputData output;
            }

            readonly PlayableDirector director;
            readonly PlayableGraph graph;
            readonly List<TrackRun> runs = new List<TrackRun>();
            public readonly Playable root;
            bool playing;

            public Evaluator(PlayableDirector director, TimelineAsset timeline, PlayableGraph graph)
            {
                this.director = director;
                this.graph = graph;
                root = Playable.Create(graph);
                root.SetDuration(timeline.duration);
                foreach (var track in timeline.GetOutputTracks())
                {
                    if (track.muted)
                        continue;
                    var clips = new List<TimelineClip>(track.m_Clips);
                    clips.Sort((a, b) => a.start.CompareTo(b.start));
                    var run = new TrackRun
                    {
                        track = track,
                        clips = clips.ToArray(),
                        playables = new Playable[clips.Count],
                        active = new bool[clips.Count]
                    };
                    run.mixer = track.CreateTrackMixer(graph, director.gameObject, clips.Count);
                    for (int i = 0; i < clips.Count; i++)
                    {
                        var p = track.CreateClipPlayable(graph, director.gameObject, clips[i]);
                        if (p.IsNull())
                            p = Playable.Create(graph);
                        p.SetDuration(clips[i].duration);
                        p.Pause();
                        run.playables[i] = p;
                        graph.Connect(p, 0, run.mixer, i);
                    }
                    root.AddInput(run.mixer, 0, 1f);
                    run.output = graph.AddOutput(typeof(TrackAsset), null);
                    run.output.source = run.mixer.node;
                    runs.Add(run);
                }
                Rebind();
            }

            /// <summary>Reads each track's binding from the director, as the component the track binds to.</summary>
            public void Rebind()
            {
                foreach (var run in runs)
                {
                    Object b = director.GetGenericBinding(run.track);
                    Type want = run.track.BindingType;
                    if (b != null && want != null && !want.IsInstanceOfType(b))
                    {
                        var go = b as GameObject;
                        var comp = b as Component;
                        if (go != null && typeof(Component).IsAssignableFrom(want))
                            b = go.GetComponent(want);
                        else if (comp != null && want == typeof(GameObject))
                            b = comp.gameObject;
                        else if (comp != null && typeof(Component).IsAssignableFrom(want))
                            b = comp.GetComponent(want);
                    }
                    run.output.target = b;
                }
            }

            static FrameData Info(float weight, float dt)
            {
                return new FrameData { m_Weight = weight, m_DeltaTime = dt };
            }

            /// <summary>Play or pause the mixers and the clips that are in progress.</summary>
            public void SetPlaying(bool on)
            {
                if (playing == on)
                    return;
                playing = on;
                var state = on ? PlayState.Playing : PlayState.Paused;
                foreach (var run in runs.ToArray())
                {
                    Call(run.mixer, 1f, state);
                    for (int i = 0; i < run.playables.Length; i++)
                        if (run.active[i])
                            Call(run.playables[i], run.mixer.GetInputWeight(i), state);
                }
            }

            void Call(Playable p, float weight, PlayState state)
            {
                var b = p.node.behaviour;
                if (b == null || p.node.destroyed)
                    return;
                if (state == PlayState.Playing)
                    b.OnBehaviourPlay(p, Info(weight, 0f));
                else
                    b.OnBehaviourPause(p, Info(weight, 0f));
            }

            /// <summary>Evaluates every track at <paramref name="time"/>.</summary>
            public void Evaluate(double time, float dt)
            {
                root.SetTime(time);
                foreach (var run in runs.ToArray())
                {
                    if (!graph.IsValid())
                        return;
                    for (int i = 0; i < run.clips.Length; i++)
                    {
                        var clip = run.clips[i];
                        var p = run.playables[i];
                        bool inside = clip.Contains(time);
                        float w = inside ? clip.Weight(time) : 0f;
                        run.mixer.SetInputWeight(i, w);
                        // Clip-local time is the time since the clip's start, clamped to
                        // 0..duration, so a clip starting at 5 with duration 10 gets 7.5 at time
                        // 12.5; Unity also applies clip-in, speed and extrapolation, which these
                        // clips have no fields for.
                        p.SetTime(Math.Max(0.0, Math.Min(clip.duration, time - clip.start)));
                        if (inside && !run.active[i])
                        {
                            run.active[i] = true;
                            p.Play();
                            if (playing)
                                Call(p, w, PlayState.Playing);
                        }
                        else if (!inside && run.active[i])
                        {
                            run.active[i] = false;
                            p.Pause();
                            if (playing)
                                Call(p, 0f, PlayState.Paused);
                        }
                        if (!graph.IsValid())
                            return;
                    }
                    object playerData = run.output.target;
                    Process(run.mixer, 1f, dt, playerData);
                    for (int i = 0; i < run.playables.Length; i++)
                    {
                        if (!graph.IsValid())
                            return;
                        if (run.active[i])
                            Process(run.playables[i], run.mixer.GetInputWeight(i), dt, playerData);
                    }
                }
            }

            static void Process(Playable p, float weight, float dt, object playerData)
            {
                var b = p.node.behaviour;
                if (b == null || p.node.destroyed)
                    return;
                // Each playable gets PrepareFrame immediately followed by ProcessFrame, the mixer
                // before its clips, whereas Unity runs a PrepareFrame pass over the graph before
                // any ProcessFrame.
                var info = Info(weight, dt);
                b.PrepareFrame(p, info);
                b.ProcessFrame(p, info, playerData);
            }
        }
    }
}
