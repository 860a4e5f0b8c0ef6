// Stand-in for Unity's Addressables: assets by key from a registry that the host or a test fills;
// a load completes on the next frame, with a null Result for a key it does not hold.
using System;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public class AsyncOperationHandle<TObject>
    {
        Action<AsyncOperationHandle<TObject>> _completed;
        public TObject Result { get; internal set; }
        public bool IsDone { get; private set; }
        public AsyncOperationStatus Status { get; internal set; }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { if (IsDone) value(this); else _completed += value; }
            remove => _completed -= value;
        }

        internal void Complete()
        {
            IsDone = true;
            _completed?.Invoke(this);
            _completed = null;
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    public static class Addressables
    {
        /// <summary>The assets by key.</summary>
        public static Dictionary<string, Object> Registry { get; } = new Dictionary<string, Object>();

        public static AsyncOperationHandle<T> LoadAsset<T>(object key) where T : Object => LoadAssetAsync<T>(key);

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object
        {
            var handle = new AsyncOperationHandle<T>();
            Engine.Post(() =>
            {
                handle.Result = Registry.TryGetValue(key?.ToString() ?? "", out var asset) ? asset as T : null;
                handle.Status = handle.Result != null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
                handle.Complete();
            });
            return handle;
        }

        public static void Release<T>(T obj) { }
    }
}
