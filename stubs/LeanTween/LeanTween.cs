// Replacement of LeanTween (global namespace: LeanTween, LTDescr, LTSeq): tweens that move their
// values over the engine's frames with the eases, delays, loops and callbacks the game names; only
// the members the game calls. Tweens advance once a frame after Update (Engine.AfterUpdate) by
// Time.deltaTime; one whose object is destroyed stops silently.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

/// <summary>One tween: from a start taken when its delay ends to an end, with an ease and loops.</summary>
public class LTDescr
{
    const float Eps = 1e-4f;
    static int _ids;
    readonly GameObject _target;
    readonly bool _hasTarget;
    readonly Func<LTDescr, Action<float>> _init;
    Action<float> _set;
    Func<float, float> _ease = LeanEase.Linear;
    Action _onComplete, _onStart;
    internal Action<float> onUpdate;
    internal Action<Vector2> onUpdateVector2;
    internal float time, delay;
    float _passed;
    int _direction = 1, _loopCount;
    bool _looping, _pingPong, _started;
    internal bool done;

    /// <param name="init">Called when the delay ends: takes the start value and returns what sets the value at an eased ratio.</param>
    internal LTDescr(GameObject target, float time, Func<LTDescr, Action<float>> init)
    {
        _target = target;
        _hasTarget = !(target is null);
        this.time = Math.Max(0, time);
        _init = init;
        uniqueId = ++_ids;
        LeanTween.Add(this);
    }

    public int uniqueId { get; }
    internal GameObject target => _target;

    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setOnComplete(Action onComplete) { _onComplete = onComplete; return this; }
    public LTDescr setOnStart(Action onStart) { _onStart = onStart; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnUpdateVector2(Action<Vector2> onUpdate) { onUpdateVector2 = onUpdate; return this; }

    public LTDescr setEaseLinear() { _ease = LeanEase.Linear; return this; }
    public LTDescr setEaseInSine() { _ease = LeanEase.InSine; return this; }
    public LTDescr setEaseOutSine() { _ease = LeanEase.OutSine; return this; }
    public LTDescr setEaseInQuint() { _ease = LeanEase.InQuint; return this; }
    public LTDescr setEaseOutBounce() { _ease = LeanEase.OutBounce; return this; }
    /// <summary>Out to the end, back through the start to the other side, and back to the start.</summary>
    public LTDescr setEaseShake() { _ease = LeanEase.Shake; return this; }

    /// <summary>There and back, loops times (-1: for ever).</summary>
    public LTDescr setLoopPingPong(int loops)
    {
        _looping = _pingPong = true;
        _loopCount = loops == -1 ? -1 : loops * 2;
        return this;
    }

    /// <summary>Runs loopCount times from the start (-1: for ever).</summary>
    public LTDescr setLoopCount(int loopCount)
    {
        _looping = true;
        _pingPong = false;
        _loopCount = loopCount;
        return this;
    }

    /// <summary>One frame; true when the tween is over. Its callbacks are called only if its object lives.</summary>
    internal bool Update(float dt)
    {
        if (_hasTarget && _target == null) return true;
        if (delay > 0)
        {
            delay -= dt;
            if (delay > Eps) return false;
            dt = Math.Max(0, -delay);
            delay = 0;
        }
        if (!_started)
        {
            _started = true;
            _set = _init(this);
            LeanTween.Call(_onStart);
            if (done) return true;
        }
        _passed += dt * _direction;
        var legDone = _direction > 0 ? _passed >= time - Eps : _passed <= Eps;
        if (legDone) _passed = _direction > 0 ? time : 0;
        _set(_ease(time <= 0 ? (_direction > 0 ? 1 : 0) : Mathf.Clamp01(_passed / time)));
        if (!legDone) return false;
        _loopCount--;
        if (_pingPong) _direction = -_direction;
        else _passed = 0;
        return !_looping || _loopCount == 0;
    }

    internal void Complete()
    {
        if (!_hasTarget || _target != null) LeanTween.Call(_onComplete);
    }
}

/// <summary>Tweens one after another: each appended tween is delayed until those before it end.</summary>
public class LTSeq
{
    float _total;

    public LTSeq append(LTDescr tween)
    {
        tween.setDelay(_total);
        _total += tween.time;
        return this;
    }

    public LTSeq append(float delay)
    {
        _total += delay;
        return this;
    }

    public LTSeq append(Action callback) => append(LeanTween.DelayedCall(callback));
}

public static class LeanTween
{
    static readonly List<LTDescr> _tweens = new List<LTDescr>();

    [ModuleInitializer]
    internal static void Init()
    {
        Engine.AfterUpdate += Update;
        Engine.Resetting += () =>
        {
            foreach (var t in _tweens) t.done = true;
            _tweens.Clear();
        };
    }

    internal static void Add(LTDescr tween) => _tweens.Add(tween);

    /// <summary>Tweens started by callbacks during the pass run in the same pass.</summary>
    static void Update()
    {
        for (var i = 0; i < _tweens.Count; i++)
        {
            var t = _tweens[i];
            if (t.done) continue;
            bool over;
            try { over = t.Update(Time.deltaTime); }
            catch (Exception e) { Debug.LogException(e); over = true; t.done = true; }
            if (!over || t.done) continue;
            t.done = true;
            t.Complete();
        }
        _tweens.RemoveAll(t => t.done);
    }

    internal static void Call(Action callback)
    {
        if (callback == null) return;
        try { callback(); }
        catch (Exception e) { Debug.LogException(e); }
    }

    internal static LTDescr DelayedCall(Action callback) => new LTDescr(null, 0, _ => e => { }).setOnComplete(callback);

    public static LTSeq sequence(bool initSequence = true) => new LTSeq();

    /// <summary>Stops the tweens of this object, without their callbacks.</summary>
    public static void cancel(GameObject gameObject)
    {
        foreach (var t in _tweens) if (!(t.target is null) && ReferenceEquals(t.target, gameObject)) t.done = true;
    }

    public static void cancel(int uniqueId)
    {
        foreach (var t in _tweens) if (t.uniqueId == uniqueId) t.done = true;
    }

    // ---- the value setters: start read when the delay ends, end set exactly ----

    static float Lerp(float a, float b, float e) => e == 1f ? b : a + (b - a) * e;
    static Vector3 Lerp(Vector3 a, Vector3 b, float e) => e == 1f ? b : a + (b - a) * e;

    static LTDescr Tween(GameObject go, Func<Vector3> get, Action<Vector3> set, Vector3 to, float time)
        => new LTDescr(go, time, _ => { var from = get(); return e => set(Lerp(from, to, e)); });

    static LTDescr Tween(GameObject go, Func<float> get, Action<float> set, float to, float time)
        => new LTDescr(go, time, _ => { var from = get(); return e => set(Lerp(from, to, e)); });

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
        => Tween(gameObject, () => gameObject.transform.localScale, v => gameObject.transform.localScale = v, to, time);

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
        => Tween(gameObject, () => gameObject.transform.position, v => gameObject.transform.position = v, to, time);

    /// <summary>A 2D move keeps the object's z.</summary>
    public static LTDescr move(GameObject gameObject, Vector2 to, float time)
        => move(gameObject, new Vector3(to.x, to.y, gameObject.transform.position.z), time);

    /// <summary>Moves a UI element's anchored position.</summary>
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
        => Tween(rectTrans.gameObject, () => rectTrans.anchoredPosition3D, v => rectTrans.anchoredPosition3D = v, to, time);

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Tween(gameObject, () => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z), to, time);
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Tween(gameObject, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), to, time);
    }

    public static LTDescr moveX(RectTransform rectTrans, float to, float time)
    {
        var r = rectTrans;
        return Tween(r.gameObject, () => r.anchoredPosition3D.x, x => r.anchoredPosition3D = new Vector3(x, r.anchoredPosition3D.y, r.anchoredPosition3D.z), to, time);
    }

    public static LTDescr moveY(RectTransform rectTrans, float to, float time)
    {
        var r = rectTrans;
        return Tween(r.gameObject, () => r.anchoredPosition3D.y, y => r.anchoredPosition3D = new Vector3(r.anchoredPosition3D.x, y, r.anchoredPosition3D.z), to, time);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
        => Tween(gameObject, () => gameObject.transform.localPosition, v => gameObject.transform.localPosition = v, to, time);

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Tween(gameObject, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), to, time);
    }

    /// <summary>Turns the local z angle the shortest way to the given angle.</summary>
    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return new LTDescr(gameObject, time, _ =>
        {
            var from = t.localEulerAngles.z;
            var end = ClosestRot(from, to);
            return e => t.localEulerAngles = new Vector3(t.localEulerAngles.x, t.localEulerAngles.y, Lerp(from, end, e));
        });
    }

    static float ClosestRot(float from, float to)
    {
        float minusWhole = to - 360, plusWhole = to + 360;
        float toDiff = Math.Abs(to - from), minusDiff = Math.Abs(minusWhole - from), plusDiff = Math.Abs(plusWhole - from);
        if (toDiff < minusDiff && toDiff < plusDiff) return to;
        return minusDiff < plusDiff ? minusWhole : plusWhole;
    }

    /// <summary>Turns the local Euler angles straight to the given ones (720 turns twice).</summary>
    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
        => Tween(gameObject, () => gameObject.transform.localEulerAngles, v => gameObject.transform.localEulerAngles = v, to, time);

    /// <summary>Fades the object: its sprites and UI graphics (children too), its canvas group, other renderers' materials.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
        => Tween(gameObject, () => GetAlpha(gameObject), a => SetAlpha(gameObject, a), to, time);

    static float GetAlpha(GameObject go)
    {
        var sprite = go.GetComponentInChildren<SpriteRenderer>(true);
        if (sprite != null) return sprite.color.a;
        var graphic = go.GetComponentInChildren<Graphic>(true);
        if (graphic != null) return graphic.color.a;
        var group = go.GetComponent<CanvasGroup>();
        if (group != null) return group.alpha;
        var renderer = go.GetComponentInChildren<Renderer>(true);
        return renderer != null ? renderer.material.color.a : 1f;
    }

    static void SetAlpha(GameObject go, float a)
    {
        Color With(Color c) => new Color(c.r, c.g, c.b, a);
        foreach (var r in go.GetComponentsInChildren<Renderer>(true))
        {
            if (r is SpriteRenderer s) s.color = With(s.color);
            else if (r.material != null) r.material.color = With(r.material.color);
        }
        foreach (var g in go.GetComponentsInChildren<Graphic>(true)) g.color = With(g.color);
        var group = go.GetComponent<CanvasGroup>();
        if (group != null) group.alpha = a;
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
        => Tween(canvasGroup.gameObject, () => canvasGroup.alpha, a => canvasGroup.alpha = a, to, time);

    /// <summary>A plain value: setOnUpdate gets it each frame.</summary>
    public static LTDescr value(float from, float to, float time)
        => new LTDescr(null, time, d => e => d.onUpdate?.Invoke(Lerp(from, to, e)));

    /// <summary>A plain 2D value tied to an object: setOnUpdateVector2 gets it each frame.</summary>
    public static LTDescr value(GameObject gameObject, Vector2 from, Vector2 to, float time)
        => new LTDescr(gameObject, time, d => e => d.onUpdateVector2?.Invoke(Lerp(from, to, e)));
}

/// <summary>The eases the game names, on a 0..1 ratio.</summary>
internal static class LeanEase
{
    internal static float Linear(float t) => t;
    internal static float InSine(float t) => t >= 1 ? 1 : 1 - Mathf.Cos(t * Mathf.PI / 2);
    internal static float OutSine(float t) => t >= 1 ? 1 : Mathf.Sin(t * Mathf.PI / 2);
    internal static float InQuint(float t) => t * t * t * t * t;
    internal static float Shake(float t) => t <= 0 || t >= 1 ? 0 : Mathf.Sin(t * 2 * Mathf.PI);

    internal static float OutBounce(float t)
    {
        if (t >= 1) return 1;
        if (t < 1 / 2.75f) return 7.5625f * t * t;
        if (t < 2 / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
        if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
        return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
    }
}
