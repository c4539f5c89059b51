// Stand-in for the engine's coroutine scheduler and its yield instructions (WaitForSeconds, WaitUntil, Coroutine, AsyncOperation...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup + 1E-05f < m_WaitUntil;
                if (!wait) m_WaitUntil = -1f;
                return wait;
            }
        }
        public override void Reset() { m_WaitUntil = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        Action<AsyncOperation> m_Completed;

        public bool isDone => m_Done;
        public float progress => m_Done ? 1f : m_Progress;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (m_Done) value(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }

        internal void Complete()
        {
            if (m_Done) return;
            m_Done = true;
            m_Progress = 1f;
            var c = m_Completed;
            m_Completed = null;
            if (c != null)
                try { c(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Routine, Async }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_Name;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Wait m_Wait;
        internal int m_Frame;
        internal double m_Until;
        internal Coroutine m_Routine;
        internal AsyncOperation m_Async;
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static void Clear() { foreach (var c in s_All) c.m_Done = true; s_All.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var co = new Coroutine { m_Owner = owner, m_Root = routine, m_Name = name };
            co.m_Stack.Push(routine);
            s_All.Add(co);
            Advance(co);
            return co;
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Stack.Clear();
            s_All.Remove(co);
        }

        // runs the coroutine until it yields something that makes it wait
        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { Finish(co); return; }
                var top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.m_Owner); Finish(co); return; }
                if (co.m_Done) return;
                if (!moved) { co.m_Stack.Pop(); continue; }
                co.m_Frame = Time.frameCount;
                object y = top.Current;
                switch (y)
                {
                    case null:
                        co.m_Wait = Coroutine.Wait.Frame; return;
                    case WaitForSeconds ws:
                        co.m_Wait = Coroutine.Wait.Seconds; co.m_Until = Time.s_Time + ws.m_Seconds; return;
                    case WaitForEndOfFrame _:
                        co.m_Wait = Coroutine.Wait.EndOfFrame; return;
                    case WaitForFixedUpdate _:
                        co.m_Wait = Coroutine.Wait.Fixed; return;
                    case Coroutine r:
                        if (r.m_Done) continue;
                        co.m_Wait = Coroutine.Wait.Routine; co.m_Routine = r; return;
                    case AsyncOperation a:
                        if (a.isDone) { co.m_Wait = Coroutine.Wait.Frame; return; }
                        co.m_Wait = Coroutine.Wait.Async; co.m_Async = a; return;
                    case IEnumerator nested:
                        co.m_Stack.Push(nested); continue;
                    default:
                        co.m_Wait = Coroutine.Wait.Frame; return;
                }
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.m_Wait)
            {
                case Coroutine.Wait.Frame: return Time.frameCount > co.m_Frame;
                case Coroutine.Wait.Seconds: return Time.frameCount > co.m_Frame && Time.s_Time + 1E-05 >= co.m_Until;
                case Coroutine.Wait.Routine: return co.m_Routine.m_Done;
                case Coroutine.Wait.Async: return co.m_Async.isDone;
                default: return false;
            }
        }

        // after Update: coroutines waiting for a frame, seconds, another coroutine or an operation
        internal static void RunUpdate()
        {
            foreach (var co in s_All.ToArray())
                if (!co.m_Done && Ready(co)) Advance(co);
        }

        internal static void RunPhase(Coroutine.Wait phase)
        {
            foreach (var co in s_All.ToArray())
                if (!co.m_Done && co.m_Wait == phase) Advance(co);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in s_All.ToArray())
                if (ReferenceEquals(co.m_Owner, owner) && (ReferenceEquals(co.m_Root, routine) || co.m_Stack.Contains(routine))) Finish(co);
        }
        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_Owner, owner)) Finish(routine);
        }
        internal static void Stop(MonoBehaviour owner, string name)
        {
            foreach (var co in s_All.ToArray())
                if (ReferenceEquals(co.m_Owner, owner) && co.m_Name == name) Finish(co);
        }
        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in s_All.ToArray())
                if (ReferenceEquals(co.m_Owner, owner)) Finish(co);
        }
    }
}
