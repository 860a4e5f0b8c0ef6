// Replacement of DOTween (DG.Tweening): tweens that move their values over the engine's frames, with
// the eases, delays, loops, relative mode, sequences and callbacks the game names; only the members
// the game calls. Tweens advance once a frame after Update (Engine.AfterUpdate) by Time.deltaTime,
// or by the unscaled time when asked; one whose target object is destroyed stops silently.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>Fast: a rotation to an absolute end turns the shortest way.</summary>
    public enum RotateMode { Fast }

    /// <summary>A tween: a duration run loops times after a delay. Subclasses say what a point of it sets.</summary>
    public abstract class Tween
    {
        const float Eps = 1e-4f;
        internal object target;
        internal UnityEngine.Object owner;   // the component a DOTween.To getter reads through
        internal float duration, delay, elapsedDelay, loopTime;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease;
        internal bool isRelative, ignoreTimeScale, started, completed, killed;
        internal Sequence parent;
        internal TweenCallback onStart, onUpdate, onStepComplete, onComplete, onKill;

        internal Tween(float duration, Ease ease)
        {
            this.duration = Math.Max(0, duration);
            this.ease = ease;
            TweenManager.Add(this);
        }

        internal float FullDuration => duration * loops;

        /// <summary>
        /// True once the target, or the component whose getter a DOTween.To reads, is destroyed: there
        /// Unity would throw and DOTween's safe mode would drop the tween.
        /// </summary>
        internal virtual bool TargetGone => (target is UnityEngine.Object o && o == null) || (!(owner is null) && owner == null);

        /// <summary>Called once when the tween starts (after its delay): takes the start values.</summary>
        internal virtual void Startup() { }

        /// <summary>Sets the values for the given loop at the given eased fraction of it.</summary>
        internal abstract void Set(int loop, float eased);

        /// <summary>Stops the tween; with complete, it first jumps to its end and calls OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (killed || parent != null) return;
            if (complete && loops > 0 && !completed && Begin())
            {
                Apply(loops - 1, 1f);
                Finish();
                return;
            }
            Stop();
        }

        internal void Stop()
        {
            killed = true;
            Killed();
            Call(onKill);
        }

        internal virtual void Killed() { }

        /// <summary>One frame of a tween that is not inside a Sequence.</summary>
        internal void Update()
        {
            if (TargetGone) { killed = true; Killed(); return; }
            var dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay - Eps) return;
                dt = Math.Max(0, elapsedDelay - delay);
            }
            if (!Begin()) return;
            loopTime += dt;
            while (loopTime >= duration - Eps)
            {
                loopTime = Math.Max(0, loopTime - duration);
                Apply(completedLoops, 1f);
                completedLoops++;
                if (loops >= 0 && completedLoops >= loops)
                {
                    Call(onUpdate);
                    Call(onStepComplete);
                    if (!killed) Finish();
                    return;
                }
                Call(onStepComplete);
                if (killed || duration <= Eps) return;   // a zero-length loop: one a frame
            }
            Apply(completedLoops, loopTime / duration);
            Call(onUpdate);
        }

        /// <summary>A tween inside a Sequence, put at t seconds into it (it has finite loops there).</summary>
        internal void Seek(float t)
        {
            if (t <= 0 && !started) return;
            if (!Begin()) return;
            var full = FullDuration;
            t = Mathf.Clamp(t, 0, full);
            var loop = duration <= 0 ? loops - 1 : Math.Min((int)(t / duration), loops - 1);
            Apply(loop, duration <= 0 ? 1f : Math.Min(1f, (t - loop * duration) / duration));
            Call(onUpdate);
            if (t < full) completed = false;
            else if (!completed)
            {
                completed = true;
                Call(onComplete);
            }
        }

        bool Begin()
        {
            if (!started)
            {
                started = true;
                Startup();
                Call(onStart);
            }
            return !killed;
        }

        void Apply(int loop, float t)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            Set(loop, Easing.Evaluate(ease, t));
        }

        void Finish()
        {
            completed = true;
            Call(onComplete);
            if (!killed) Stop();
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>A tween of one value from its start (taken when it starts) to an end value.</summary>
    public sealed class Tweener : Tween
    {
        readonly Func<Tweener, Action<int, float>> _startup;
        Action<int, float> _set;

        internal Tweener(float duration, Func<Tweener, Action<int, float>> startup) : base(duration, DOTween.defaultEaseType)
        {
            _startup = startup;
        }

        internal override void Startup() => _set = _startup(this);
        internal override void Set(int loop, float eased) => _set(loop, eased);
    }

    /// <summary>Tweens on one timeline: appended ones run one after another, joined ones beside the last.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> _items = new List<(float, Tween)>();
        float _lastAt, _pos;
        int _loop;

        internal Sequence() : base(0, Ease.Linear) { }

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Join(Tween t) => Insert(_lastAt, t);

        Sequence Insert(float at, Tween t)
        {
            if (t == null || t.killed || t.parent != null || t == this || started) return this;
            at += t.delay;
            t.delay = 0;
            if (t.loops < 0) t.loops = 1;
            t.parent = this;
            _lastAt = at;
            _items.Add((at, t));
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }

        internal override void Set(int loop, float eased)
        {
            if (loop != _loop && loopType != LoopType.Yoyo)
            {
                Move(_pos, duration);
                Move(duration, 0);
                _pos = 0;
            }
            _loop = loop;
            var to = eased * duration;
            Move(_pos, to);
            _pos = to;
        }

        /// <summary>Moves the timeline: forward in order, backward in reverse order.</summary>
        void Move(float from, float to)
        {
            if (to > from)
            {
                foreach (var (at, t) in _items)
                {
                    if (at <= to && at + t.FullDuration >= from) t.Seek(to - at);
                }
            }
            else if (to < from)
            {
                for (var i = _items.Count - 1; i >= 0; i--)
                {
                    var (at, t) = _items[i];
                    if (at <= from && at + t.FullDuration >= to) t.Seek(to - at);
                }
            }
        }

        internal override bool TargetGone => base.TargetGone || _items.Exists(x => x.tween.TargetGone);

        internal override void Killed()
        {
            foreach (var (_, t) in _items) t.killed = true;
        }
    }

    /// <summary>A plain wait that calls back at the end of each loop (DOVirtual.DelayedCall).</summary>
    internal sealed class Interval : Tween
    {
        internal Interval(float duration) : base(duration, Ease.Linear) { }
        internal override void Set(int loop, float eased) { }
    }

    /// <summary>Runs the live tweens once a frame; Engine.Reset drops them all.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> _tweens = new List<Tween>();

        [ModuleInitializer]
        internal static void Init()
        {
            Engine.AfterUpdate += Update;
            Engine.Resetting += Reset;
        }

        internal static void Add(Tween t) => _tweens.Add(t);

        static void Reset()
        {
            foreach (var t in _tweens) t.killed = true;
            _tweens.Clear();
        }

        /// <summary>Tweens created by callbacks during the pass run in the same pass, as in DOTween.</summary>
        static void Update()
        {
            for (var i = 0; i < _tweens.Count; i++)
            {
                var t = _tweens[i];
                if (t.killed || t.parent != null) continue;
                try { t.Update(); }
                catch (Exception e)
                {
                    // a failing getter or setter: the tween is dropped, as DOTween's safe mode does
                    Debug.LogWarning($"DOTween: a tween was dropped: {e.Message}");
                    t.killed = true;
                    t.Killed();
                }
            }
            _tweens.RemoveAll(t => t.killed || t.parent != null);
        }

        internal static int Kill(object target, bool complete)
        {
            var hits = _tweens.FindAll(t => !t.killed && t.parent == null && ReferenceEquals(t.target, target));
            hits.ForEach(t => t.Kill(complete));
            return hits.Count;
        }
    }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Value(getter, setter, endValue, duration, (a, b) => a + b, (a, b) => a - b, (a, c, k) => a + c * k);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => Value(getter, setter, endValue, duration, (a, b) => a + b, (a, b) => a - b, (a, c, k) => (int)Math.Round(a + c * k));

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => Value(getter, setter, endValue, duration, (a, b) => a + b, (a, b) => a - b, (a, c, k) => a + c * k);

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Value(getter, setter, endValue, duration, (a, b) => a + b, (a, b) => a - b, (a, c, k) => a + c * k);

        /// <summary>Tweens only the alpha of a color; the other channels stay as they are.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var t = To(() => getter().a, a => { var c = getter(); c.a = a; setter(c); }, endValue, duration);
            t.owner = getter.Target as UnityEngine.Object;
            return t;
        }

        public static Sequence Sequence() => new Sequence();

        /// <summary>
        /// A value tween: the start is read when the tween starts, a relative end is added to it, and
        /// Incremental loops go on from where the last one ended. The end of a loop is set exactly.
        /// A getter that reads through a component (a lambda on it) makes that component its owner.
        /// </summary>
        internal static Tweener Value<T>(DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, T> add,
            Func<T, T, T> sub, Func<T, T, float, T> at, Func<T, T, T> shortest = null)
            => new Tweener(duration, t =>
            {
                var from = get();
                var to = t.isRelative ? add(from, end) : shortest != null ? shortest(from, end) : end;
                var change = sub(to, from);
                return (loop, e) => set(t.loopType == LoopType.Incremental ? at(from, change, loop + e) : e == 1f ? to : at(from, change, e));
            }) { owner = get.Target as UnityEngine.Object };
    }

    public static class DOVirtual
    {
        /// <summary>Calls back after the delay (each loop, with SetLoops); by default on unscaled time.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
            => new Interval(delay) { onStepComplete = callback, ignoreTimeScale = ignoreTimeScale };
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (!t.started) t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = Math.Max(0, delay); return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (!t.started) t.isRelative = isRelative; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t.started || t.parent != null) return t;
            t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
    }

    /// <summary>Shortcuts on engine objects; each tween's target is the object it was started on.</summary>
    public static class ShortcutExtensions
    {
        static Tweener On(this Tweener t, object target) { t.target = target; return t; }

        static Tweener Axis(Func<float> get, Action<float> set, float end, float duration, object target)
            => DOTween.To(() => get(), x => set(x), end, duration).On(target);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.To(() => target.position, v => target.position = v, endValue, duration).On(target);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(() => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration, target);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(() => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration, target);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(() => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, target);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration).On(target);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>Turns through Euler angles; RotateMode.Fast takes the shortest way to an absolute end.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => DOTween.Value(() => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration,
                (a, b) => a + b, (a, b) => a - b, (a, c, k) => a + c * k, Shortest).On(target);

        static Vector3 Shortest(Vector3 from, Vector3 to)
        {
            float Near(float f, float t)
            {
                var d = (t - f) % 360f;
                return f + (d > 180 ? d - 360 : d < -180 ? d + 360 : d);
            }
            return new Vector3(Near(from.x, to.x), Near(from.y, to.y), Near(from.z, to.z));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => Axis(() => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, target);

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
            => Punch(() => target.localPosition, v => target.localPosition = v, punch, duration, vibrato, elasticity).On(target);

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
            => Punch(() => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity).On(target);

        /// <summary>
        /// A punch: out by the punch, then back and forth past the start, shrinking each time
        /// (elasticity scales the swings back), and at rest on the start value at the end.
        /// </summary>
        static Tweener Punch(Func<Vector3> get, Action<Vector3> set, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            var n = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[n + 1];
            for (var i = 0; i < n - 1; i++)
            {
                var strength = 1f - (float)i / n;
                points[i + 1] = i == 0 ? punch : i % 2 == 1 ? -punch * (strength * Mathf.Clamp01(elasticity)) : punch * strength;
            }
            return new Tweener(duration, t =>
            {
                var from = get();
                return (loop, e) =>
                {
                    var x = Mathf.Clamp(e, 0, 1) * n;
                    var i = Math.Min((int)x, n - 1);
                    set(from + Vector3.Lerp(points[i], points[i + 1], x - i));
                };
            });
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration).On(target);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration).On(target);

        /// <summary>Kills the tweens started on this object; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => TweenManager.Kill(target, complete);
    }

    /// <summary>Robert Penner's easing equations on a 0..1 fraction, as DOTween evaluates them.</summary>
    internal static class Easing
    {
        const float Back = 1.70158f, BackInOut = Back * 1.525f, Period = 0.3f;

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2);
                case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1);
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return Pow(t - 1, 3) + 1;
                case Ease.InOutCubic: return t < 0.5f ? 4 * Pow(t, 3) : 1 + 4 * Pow(t - 1, 3);
                case Ease.InQuart: return Pow(t, 4);
                case Ease.OutQuart: return 1 - Pow(t - 1, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8 * Pow(t, 4) : 1 - 8 * Pow(t - 1, 4);
                case Ease.InQuint: return Pow(t, 5);
                case Ease.OutQuint: return 1 + Pow(t - 1, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16 * Pow(t, 5) : 1 + 16 * Pow(t - 1, 5);
                case Ease.InExpo: return Mathf.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return 1 - Mathf.Pow(2, -10 * t);
                case Ease.InOutExpo: return t < 0.5f ? 0.5f * Mathf.Pow(2, 20 * t - 10) : 1 - 0.5f * Mathf.Pow(2, -20 * t + 10);
                case Ease.InCirc: return 1 - Mathf.Sqrt(1 - t * t);
                case Ease.OutCirc: return Mathf.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc: return t < 0.5f ? 0.5f * (1 - Mathf.Sqrt(1 - 4 * t * t)) : 0.5f * (Mathf.Sqrt(1 - Pow(2 * t - 2, 2)) + 1);
                case Ease.InElastic: return -Mathf.Pow(2, 10 * (t - 1)) * Mathf.Sin((t - 1 - Period / 4) * 2 * Mathf.PI / Period);
                case Ease.OutElastic: return Mathf.Pow(2, -10 * t) * Mathf.Sin((t - Period / 4) * 2 * Mathf.PI / Period) + 1;
                case Ease.InOutElastic:
                {
                    const float p = Period * 1.5f;
                    var u = 2 * t - 1;
                    var wave = Mathf.Sin((u - p / 4) * 2 * Mathf.PI / p);
                    return u < 0 ? -0.5f * Mathf.Pow(2, 10 * u) * wave : 0.5f * Mathf.Pow(2, -10 * u) * wave + 1;
                }
                case Ease.InBack: return t * t * ((Back + 1) * t - Back);
                case Ease.OutBack: return (t - 1) * (t - 1) * ((Back + 1) * (t - 1) + Back) + 1;
                case Ease.InOutBack:
                {
                    var u = 2 * t;
                    return u < 1 ? 0.5f * u * u * ((BackInOut + 1) * u - BackInOut) : 0.5f * ((u - 2) * (u - 2) * ((BackInOut + 1) * (u - 2) + BackInOut) + 2);
                }
                case Ease.InBounce: return 1 - OutBounce(1 - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1 - OutBounce(1 - 2 * t)) : 0.5f * OutBounce(2 * t - 1) + 0.5f;
                default: return -t * (t - 2);   // OutQuad, also for Unset
            }
        }

        static float Pow(float f, int p) => (float)Math.Pow(f, p);

        static float OutBounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }
    }
}
