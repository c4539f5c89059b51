// Stand-in for DOTween's tweens (DG.Tweening.Tweener): each one moves a value from where it was when it
// was created to its end value over its duration of game time, eased, and then calls onComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tweener
    {
        public TweenCallback onComplete;

        internal float duration;
        internal float elapsed;
        // a tween on a destroyed object stops without completing
        internal UnityEngine.Object target;
        internal bool hasTarget;

        internal abstract void Apply(float ratio);

        static readonly List<Tweener> s_Running = new List<Tweener>();
        static bool s_Hooked;

        internal static void Start(Tweener tween)
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                Host.Ticked += Tick;
                Host.ResetParts += s_Running.Clear;
            }
            s_Running.Add(tween);
        }

        static void Tick()
        {
            foreach (var tween in s_Running.ToArray())
            {
                if (tween.hasTarget && tween.target == null)
                {
                    s_Running.Remove(tween);
                    continue;
                }
                tween.elapsed += Time.deltaTime;
                float ratio = tween.duration <= 0f ? 1f : Math.Min(1f, tween.elapsed / tween.duration);
                try
                {
                    // DOTween's default ease, out-quad: the game sets no other
                    tween.Apply(1f - (1f - ratio) * (1f - ratio));
                    if (ratio < 1f) continue;
                    s_Running.Remove(tween);
                    tween.onComplete?.Invoke();
                }
                catch (Exception e)
                {
                    s_Running.Remove(tween);
                    Debug.LogException(e);
                }
            }
        }
    }

    // a tweener of one value of type T between a start and an end value
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly T m_From, m_To;
        readonly Func<T, T, float, T> m_Lerp;
        readonly Action<T> m_Set;

        public ValueTweener(T from, T to, float duration, Func<T, T, float, T> lerp, Action<T> set, UnityEngine.Object target)
        {
            m_From = from;
            m_To = to;
            m_Lerp = lerp;
            m_Set = set;
            this.duration = duration;
            this.target = target;
            hasTarget = !(target is null);
            Start(this);
        }

        internal override void Apply(float ratio)
        {
            m_Set(m_Lerp(m_From, m_To, ratio));
        }
    }
}
