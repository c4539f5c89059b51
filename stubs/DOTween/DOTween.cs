// Stand-in for DOTween's entry points (DG.Tweening.DOTween.To and the DO... shortcuts on engine objects) as the
// game calls them.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public static class DOTween
    {
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            // The start value is read here, when the tween is created, and the shortcuts below do
            // the same; DOTween reads it when the tween starts, on its first update.
            return new ValueTweener<Vector3>(getter(), endValue, duration, Vector3.LerpUnclamped, v => setter(v), null);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(target.localScale, endValue, duration, Vector3.LerpUnclamped, v => target.localScale = v, target);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(target.position, endValue, duration, Vector3.LerpUnclamped, v => target.position = v, target);
        }

        // fades the image's alpha, keeping its colour
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return new ValueTweener<float>(target.color.a, endValue, duration, (a, b, t) => a + (b - a) * t, a =>
            {
                var c = target.color;
                c.a = a;
                target.color = c;
            }, target);
        }
    }
}
