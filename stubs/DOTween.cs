// Stand-in for DOTween: tweens run over game time (delay, duration, loops, sequences), end on
// their target value and call OnComplete. Written from what src/ calls; it is not DOTween's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InQuad }

    public abstract class Tween
    {
        internal float delay, elapsed;
        internal int loops = 1, loopsDone;
        /// <summary>
        /// The default ease here is Linear, unlike DOTween, whose default ease type is OutQuad, so
        /// a tween with no SetEase call moves at an even rate in this stub.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal TweenCallback onComplete;
        internal bool killed;
        internal UnityEngine.Object target;

        internal abstract float Duration { get; }
        /// <summary>Puts the tween at position p (0..Duration) of one loop.</summary>
        internal abstract void Goto(float p);

        internal void Tick(float dt)
        {
            if (killed) return;
            if (!(target is null) && target.destroyed) { killed = true; return; }
            elapsed += dt;
            if (elapsed < delay) return;
            float p = elapsed - delay;
            while (p >= Duration && (loops < 0 || loopsDone + 1 < loops) && Duration > 0)
            {
                p -= Duration;
                elapsed -= Duration;
                loopsDone++;
            }
            if (p >= Duration && loops >= 0 && loopsDone + 1 >= loops)
            {
                Goto(Duration);
                killed = true;
                onComplete?.Invoke();
                return;
            }
            Goto(p);
        }
    }

    public class Tweener : Tween
    {
        readonly Func<float> _get;
        readonly Action<float> _set;
        readonly float _end, _duration;
        float _start;
        bool _begun;

        internal Tweener(UnityEngine.Object target, Func<float> get, Action<float> set, float end, float duration)
        {
            this.target = target;
            _get = get; _set = set; _end = end; _duration = duration;
        }

        internal override float Duration => _duration;

        internal override void Goto(float p)
        {
            if (!_begun) { _start = _get(); _begun = true; }
            float t = _duration <= 0 ? 1 : Math.Min(1, p / _duration);
            if (ease == Ease.InQuad) t *= t;
            _set(_start + (_end - _start) * t);
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        internal float length;
        internal override float Duration => length;

        internal override void Goto(float p)
        {
            // Nested tweens are only moved to their position here, so an OnComplete set on a tween
            // inside the sequence is never called, unlike DOTween, which fires the callbacks of
            // nested tweens.
            foreach (var (at, tween) in items)
                if (p >= at) tween.Goto(Math.Min(p - at, tween.Duration));
        }
    }

    public static class DOTween
    {
        static List<Tween> Running = new List<Tween>();

        internal static T Add<T>(T t) where T : Tween { Running.Add(t); return t; }

        public static Sequence Sequence() => Add(new Sequence());

        internal static void Tick(float dt)
        {
            foreach (var t in Running.ToList()) t.Tick(dt);
            Running.RemoveAll(t => t.killed);
        }

        internal static void Remove(Tween t) => Running.Remove(t);
        internal static void KillAll() => Running.Clear();
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (t != null) t.loops = loops; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t)
        {
            DOTween.Remove(t);
            s.items.Add((s.length, t));
            s.length += t.Duration;
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            for (int i = 0; i < s.items.Count; i++) s.items[i] = (s.items[i].at + interval, s.items[i].tween);
            s.length += interval;
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            // Kill(true) moves the tween to its end value here but does not call OnComplete,
            // unlike DOTween, where completing a tween before killing it fires its OnComplete
            // callback.
            if (complete) t.Goto(t.Duration);
            t.killed = true;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            DOTween.Add(new Tweener(g, () => g.color.a, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a), endValue, duration));

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) =>
            DOTween.Add(new Tweener(g, () => g.alpha, a => g.alpha = a, endValue, duration));

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(new Tweener(t, () => { from = t.localScale; return 0; }, k => t.localScale = Vector3.Lerp(from, endValue, k), 1, duration));
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) =>
            DOTween.Add(new Tweener(t, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), endValue, duration));

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(new Tweener(t, () => { from = t.localPosition; return 0; }, k => t.localPosition = Vector3.Lerp(from, endValue, k), 1, duration));
        }
    }
}
