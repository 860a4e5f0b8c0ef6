// Replacement of UniRx.Toolkit.ObjectPool: a queue of idle components. Rent takes one (or makes
// one) and switches it on, Return switches it off and queues it; PreloadAsync makes them a
// batch a frame. Only the members the game calls.
using System;
using System.Collections.Generic;

namespace UniRx.Toolkit
{
    public abstract class ObjectPool<T> : IDisposable where T : UnityEngine.Component
    {
        Queue<T> _queue = new Queue<T>();
        bool _disposed;

        protected abstract T CreateInstance();

        protected virtual void OnBeforeRent(T instance) => instance.gameObject.SetActive(true);
        protected virtual void OnBeforeReturn(T instance) => instance.gameObject.SetActive(false);

        public int Count => _queue.Count;

        public T Rent()
        {
            if (_disposed) throw new ObjectDisposedException("ObjectPool was already disposed.");
            var instance = _queue.Count > 0 ? _queue.Dequeue() : CreateInstance();
            OnBeforeRent(instance);
            return instance;
        }

        public void Return(T instance)
        {
            if (_disposed) throw new ObjectDisposedException("ObjectPool was already disposed.");
            if (instance == null) throw new ArgumentNullException(nameof(instance));
            OnBeforeReturn(instance);
            _queue.Enqueue(instance);
        }

        /// <summary>Makes instances up to preloadCount, at most threshold a frame, then sends one value.</summary>
        public IObservable<Unit> PreloadAsync(int preloadCount, int threshold) => Observable.Create<Unit>(o =>
        {
            var cancelled = false;
            bool Batch()
            {
                if (cancelled) return false;
                try
                {
                    for (var i = 0; i < threshold && Count < preloadCount; i++) Return(CreateInstance());
                }
                catch (Exception e)
                {
                    o.OnError(e);
                    return false;
                }
                if (Count < preloadCount) return true;
                o.OnNext(Unit.Default);
                o.OnCompleted();
                return false;
            }
            if (Batch()) FrameClock.EveryFrame(Batch);
            return Disposable.Create(() => cancelled = true);
        });

        /// <summary>Destroys the idle instances.</summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            foreach (var instance in _queue)
            {
                if (instance != null) UnityEngine.Object.Destroy(instance.gameObject);
            }
            _queue.Clear();
        }
    }
}
