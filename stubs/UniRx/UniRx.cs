// Replacement of the UniRx library: only the members the game calls. Operators hand on to
// System.Reactive; time (Timer, Delay, ThrottleFirst, Timeout) runs on a scheduler driven by the
// engine's frame clock (Time.time), and frame operators (NextFrame, DelayFrame, EveryUpdate,
// ObserveEveryValueChanged) by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Reactive.Concurrency;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default => default;
        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
    }

    /// <summary>The frame clock: a virtual-time scheduler at Time.time, and the per-frame callbacks.</summary>
    internal static class FrameClock
    {
        static readonly DateTimeOffset Origin = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        static readonly List<(int frame, Action action)> _frameActions = new List<(int, Action)>();
        static readonly List<Func<bool>> _everyFrame = new List<Func<bool>>();
        internal static HistoricalScheduler Scheduler { get; private set; } = new HistoricalScheduler(Origin);

        [ModuleInitializer]
        internal static void Init()
        {
            Engine.AfterUpdate += OnUpdate;
            Engine.Resetting += Reset;
        }

        static void Reset()
        {
            Scheduler = new HistoricalScheduler(Origin);
            _frameActions.Clear();
            _everyFrame.Clear();
        }

        /// <summary>Runs the action in the frame after the given number of frames.</summary>
        internal static void AfterFrames(int frames, Action action) => _frameActions.Add((Time.frameCount + Math.Max(1, frames), action));

        /// <summary>Calls the poll every frame until it returns false.</summary>
        internal static void EveryFrame(Func<bool> poll) => _everyFrame.Add(poll);

        static void OnUpdate()
        {
            var now = Origin + TimeSpan.FromSeconds(Time.time);
            if (now > Scheduler.Now) Scheduler.AdvanceTo(now);
            var due = _frameActions.Where(x => x.frame <= Time.frameCount).ToList();
            _frameActions.RemoveAll(x => x.frame <= Time.frameCount);
            foreach (var (_, action) in due) Safe(action);
            foreach (var poll in _everyFrame.ToList())
            {
                var keep = false;
                Safe(() => keep = poll());
                if (!keep) _everyFrame.Remove(poll);
            }
        }

        static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }
    }

    public class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        readonly System.Reactive.Subjects.Subject<T> _subject = new System.Reactive.Subjects.Subject<T>();
        public void OnNext(T value) => _subject.OnNext(value);
        public void OnError(Exception error) => _subject.OnError(error);
        public void OnCompleted() => _subject.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => _subject.Subscribe(observer);
        public void Dispose() => _subject.Dispose();
    }

    /// <summary>A value that sends its changes; a new subscriber gets the current value first.</summary>
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        T _value;
        readonly Subject<T> _changed = new Subject<T>();
        bool _disposed;

        public ReactiveProperty() : this(default(T)) { }
        public ReactiveProperty(T initialValue) { _value = initialValue; }

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                SetValueAndForceNotify(value);
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            _value = value;
            if (!_disposed) _changed.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (_disposed)
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }
            var d = _changed.Subscribe(observer);
            observer.OnNext(_value);
            return d;
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _changed.OnCompleted();
        }

        public override string ToString() => _value?.ToString() ?? "null";
    }

    public static class Disposable
    {
        sealed class AnonymousDisposable : IDisposable
        {
            Action _dispose;
            public AnonymousDisposable(Action dispose) { _dispose = dispose; }
            public void Dispose()
            {
                var d = _dispose;
                _dispose = null;
                d?.Invoke();
            }
        }

        public static readonly IDisposable Empty = new AnonymousDisposable(null);
        public static IDisposable Create(Action disposeAction) => new AnonymousDisposable(disposeAction);
    }

    /// <summary>Holds one subscription at a time: setting the next disposes the one before. Hands on to System.Reactive's.</summary>
    public sealed class SerialDisposable : IDisposable
    {
        readonly System.Reactive.Disposables.SerialDisposable _inner = new System.Reactive.Disposables.SerialDisposable();
        public IDisposable Disposable { get => _inner.Disposable; set => _inner.Disposable = value; }
        public void Dispose() => _inner.Dispose();
    }

    /// <summary>Subscriptions disposed together by Clear or Dispose. Hands on to System.Reactive's.</summary>
    public sealed class CompositeDisposable : IDisposable
    {
        readonly System.Reactive.Disposables.CompositeDisposable _inner = new System.Reactive.Disposables.CompositeDisposable();
        public void Add(IDisposable item) => _inner.Add(item);
        public void Clear() => _inner.Clear();
        public void Dispose() => _inner.Dispose();
    }

    /// <summary>Yields in a coroutine until the observable completes; its last value is the Result.</summary>
    public class ObservableYieldInstruction<T> : IEnumerator<T>
    {
        readonly IDisposable _subscription;
        readonly bool _throwOnError;
        bool _moveNext = true;

        public ObservableYieldInstruction(IObservable<T> source, bool throwOnError)
        {
            _throwOnError = throwOnError;
            _subscription = source.Subscribe(
                x => { HasResult = true; Result = x; },
                e => { Error = e; _moveNext = false; },
                () => _moveNext = false);
        }

        public bool HasError => Error != null;
        public Exception Error { get; private set; }
        public bool HasResult { get; private set; }
        public T Result { get; private set; }
        public bool IsDone => !_moveNext;
        public bool IsCanceled { get; private set; }
        public T Current => default;
        object IEnumerator.Current => null;

        public bool MoveNext()
        {
            if (!_moveNext && HasError && _throwOnError) throw Error;
            return _moveNext;
        }

        public void Reset() { }

        public void Dispose()
        {
            IsCanceled = _moveNext;
            _moveNext = false;
            _subscription.Dispose();
        }
    }

    public static partial class Observable
    {
        static IScheduler Clock => FrameClock.Scheduler;

        // ---- sources ----

        public static IObservable<Unit> ReturnUnit() => Rx.Return(Unit.Default, ImmediateScheduler.Instance);
        public static IObservable<T> Return<T>(T value) => Rx.Return(value, ImmediateScheduler.Instance);
        public static IObservable<T> Empty<T>() => Rx.Empty<T>(ImmediateScheduler.Instance);
        public static IObservable<T> Never<T>() => Rx.Never<T>();
        public static IObservable<T> Throw<T>(Exception error) => Rx.Throw<T>(error, ImmediateScheduler.Instance);
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);
        public static IObservable<T> Defer<T>(Func<IObservable<T>> factory) => Rx.Defer(factory);
        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, Clock);
        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period) => Rx.Timer(dueTime, period, Clock);
        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, Clock);
        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);

        public static IObservable<Unit> NextFrame() => Rx.Create<Unit>(o =>
        {
            var cancelled = false;
            FrameClock.AfterFrames(1, () =>
            {
                if (cancelled) return;
                o.OnNext(Unit.Default);
                o.OnCompleted();
            });
            return Disposable.Create(() => cancelled = true);
        });

        public static IObservable<long> EveryUpdate() => Rx.Create<long>(o =>
        {
            var cancelled = false;
            long count = 0;
            FrameClock.EveryFrame(() =>
            {
                if (!cancelled) o.OnNext(count++);
                return !cancelled;
            });
            return Disposable.Create(() => cancelled = true);
        });

        // ---- operators ----

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, int, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, int, TR> selector) => Rx.Select(source, selector);
        /// <summary>
        /// Subscribes to each inner stream only after the one before it has completed, so their
        /// values never interleave, and an inner stream that never completes holds back all the
        /// later ones. UniRx's SelectMany differs: it merges the inner streams as they arrive.
        /// </summary>
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) => Rx.Concat(Rx.Select(source, selector));
        /// <summary>
        /// Keeps the same Concat order as the overload above: each source value starts a new
        /// subscription to other only after the previous one has completed. UniRx merges these
        /// subscriptions instead.
        /// </summary>
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, IObservable<TR> other) => Rx.Concat(Rx.Select(source, _ => other));
        public static IObservable<TR> SelectMany<T, TC, TR>(this IObservable<T> source, Func<T, IObservable<TC>> selector, Func<T, TC, TR> result)
            => Rx.SelectMany(source, selector, result);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.TakeWhile(source, predicate);
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.TakeUntil(source, other);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
        /// <summary>
        /// When the source completes without a value, this completes empty. UniRx's First sends an
        /// InvalidOperationException in that case.
        /// </summary>
        public static IObservable<T> First<T>(this IObservable<T> source) => Rx.Take(source, 1);
        /// <summary>
        /// When no value matches the predicate before the source completes, this completes empty.
        /// UniRx's First sends an InvalidOperationException in that case.
        /// </summary>
        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Take(Rx.Where(source, predicate), 1);
        /// <summary>
        /// When the source completes without a value, this completes empty. UniRx's Last sends an
        /// InvalidOperationException in that case.
        /// </summary>
        public static IObservable<T> Last<T>(this IObservable<T> source) => Rx.TakeLast(source, 1);
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.FirstOrDefaultAsync(source, predicate);
        public static IObservable<T> Merge<T>(this IObservable<T> source, IObservable<T> other) => Rx.Merge(source, other);
        public static IObservable<T> Concat<T>(this IObservable<T> source, IObservable<T> other) => Rx.Concat(source, other);
        public static IObservable<T> Retry<T>(this IObservable<T> source) => Rx.Retry(source);
        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Rx.AsObservable(source);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);
        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) => Rx.StartWith(source, value);
        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> handler) where TException : Exception
            => Rx.Catch(source, handler);
        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction) => Rx.Finally(source, finallyAction);
        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => Rx.Select(source, _ => Unit.Default);
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Delay(source, dueTime, Clock);
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Timeout(source, dueTime, Clock);

        /// <summary>Passes a value on, then drops the values that follow within dueTime.</summary>
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Create<T>(o =>
        {
            DateTimeOffset? open = null;
            return source.Subscribe(x =>
            {
                var now = FrameClock.Scheduler.Now;
                if (open.HasValue && now < open.Value) return;
                open = now + dueTime;
                o.OnNext(x);
            }, o.OnError, o.OnCompleted);
        });

        /// <summary>Passes each value on the given number of frames later.</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount) => Rx.Create<T>(o =>
        {
            var cancelled = false;
            var inner = source.Subscribe(
                x => FrameClock.AfterFrames(frameCount, () => { if (!cancelled) o.OnNext(x); }),
                e => FrameClock.AfterFrames(frameCount, () => { if (!cancelled) o.OnError(e); }),
                () => FrameClock.AfterFrames(frameCount, () => { if (!cancelled) o.OnCompleted(); }));
            return Disposable.Create(() => { cancelled = true; inner.Dispose(); });
        });

        /// <summary>Polls the value every frame and sends it when it changes, the first one at once.</summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
            where TSource : class
            => Rx.Create<TProperty>(o =>
            {
                var cancelled = false;
                var unityObject = source as UnityEngine.Object;
                var reference = new WeakReference<TSource>(source);
                var last = propertySelector(source);
                o.OnNext(last);
                FrameClock.EveryFrame(() =>
                {
                    if (cancelled) return false;
                    if (!reference.TryGetTarget(out var target) || (unityObject is object && unityObject == null))
                    {
                        o.OnCompleted();
                        return false;
                    }
                    var current = propertySelector(target);
                    if (!EqualityComparer<TProperty>.Default.Equals(current, last))
                    {
                        last = current;
                        o.OnNext(current);
                    }
                    return true;
                });
                return Disposable.Create(() => cancelled = true);
            });

        public static IObservable<T> RepeatUntilDestroy<T>(this IObservable<T> source, Component target)
            => Rx.TakeUntil(Rx.Repeat(source), Triggers.ObservableTriggerExtensions.OnDestroyAsObservable(target));

        public static IObservable<T> RepeatUntilDestroy<T>(this IObservable<T> source, GameObject target)
            => RepeatUntilDestroy(source, target.transform);

        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source, bool throwOnError = true)
            => new ObservableYieldInstruction<T>(source, throwOnError);

        public static IObservable<AsyncOperation> AsObservable(this AsyncOperation operation) => Rx.Create<AsyncOperation>(o =>
        {
            var cancelled = false;
            operation.completed += op =>
            {
                if (cancelled) return;
                o.OnNext(op);
                o.OnCompleted();
            };
            return Disposable.Create(() => cancelled = true);
        });
    }

    public static class ObserverExtensions
    {
        static void Throw(Exception e) => System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();

        public static IDisposable Subscribe<T>(this IObservable<T> source) => source.Subscribe(new Observer<T>(_ => { }, Throw, () => { }));
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(new Observer<T>(onNext, Throw, () => { }));
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
            => source.Subscribe(new Observer<T>(onNext, Throw, onCompleted));
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
            => source.Subscribe(new Observer<T>(onNext, onError, () => { }));
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
            => source.Subscribe(new Observer<T>(onNext, onError, onCompleted));

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> _onNext;
            readonly Action<Exception> _onError;
            readonly Action _onCompleted;
            bool _stopped;

            public Observer(Action<T> onNext, Action<Exception> onError, Action onCompleted)
            {
                _onNext = onNext;
                _onError = onError;
                _onCompleted = onCompleted;
            }

            public void OnNext(T value) { if (!_stopped) _onNext(value); }
            public void OnError(Exception error) { if (_stopped) return; _stopped = true; _onError(error); }
            public void OnCompleted() { if (_stopped) return; _stopped = true; _onCompleted(); }
        }
    }

    /// <summary>UniRx's schedulers, those the game names.</summary>
    public static class Scheduler
    {
        /// <summary>
        /// The thread pool: its work runs at the start of the next frame, on the main thread, so a
        /// run stays single-threaded and repeatable.
        /// </summary>
        public static NextFrameScheduler ThreadPool { get; } = new NextFrameScheduler();
    }

    public sealed class NextFrameScheduler
    {
        public IDisposable Schedule(Action action)
        {
            var cancelled = false;
            Engine.Post(() => { if (!cancelled) action(); });
            return Disposable.Create(() => cancelled = true);
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes the subscription when the object is destroyed.</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            var trigger = gameObject.GetComponent<Triggers.ObservableDestroyTrigger>() ?? gameObject.AddComponent<Triggers.ObservableDestroyTrigger>();
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
            => AddTo(disposable, component == null ? null : component.gameObject);

        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }
    }

    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this UnityEngine.UI.Button button) => Rx.Create<Unit>(o =>
        {
            UnityEngine.Events.UnityAction call = () => o.OnNext(Unit.Default);
            button.onClick.AddListener(call);
            return Disposable.Create(() => button.onClick.RemoveListener(call));
        });
    }
}
