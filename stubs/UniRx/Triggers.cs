// Replacement of UniRx.Triggers: trigger components added on demand that turn Unity messages
// (Update, LateUpdate, OnDestroy, 2D physics, ...) into streams; the frame loop calls them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        Subject<Unit> _onDestroy;

        internal override void OnRemoved()
        {
            _onDestroy?.OnNext(Unit.Default);
            _onDestroy?.OnCompleted();
            RaiseOnCompletedOnDestroy();
        }

        protected virtual void RaiseOnCompletedOnDestroy() { }

        internal IObservable<Unit> OnDestroyStream()
        {
            if (_destroyed || gameObject == null) return Observable.Return(Unit.Default);
            return _onDestroy ?? (_onDestroy = new Subject<Unit>());
        }
    }

    public class ObservableDestroyTrigger : ObservableTriggerBase
    {
        readonly List<IDisposable> _disposables = new List<IDisposable>();

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (_destroyed) disposable.Dispose();
            else _disposables.Add(disposable);
        }

        public IObservable<Unit> OnDestroyAsObservable() => OnDestroyStream();

        protected override void RaiseOnCompletedOnDestroy()
        {
            _disposables.ForEach(d => d.Dispose());
            _disposables.Clear();
        }
    }

    /// <summary>A trigger whose one message sends T on its stream.</summary>
    public abstract class MessageTrigger<T> : ObservableTriggerBase
    {
        Subject<T> _stream;
        protected void Raise(T value) => _stream?.OnNext(value);
        internal IObservable<T> Stream() => _stream ?? (_stream = new Subject<T>());
        protected override void RaiseOnCompletedOnDestroy() => _stream?.OnCompleted();
    }

    public class ObservableUpdateTrigger : MessageTrigger<Unit> { void Update() => Raise(Unit.Default); }
    public class ObservableLateUpdateTrigger : MessageTrigger<Unit> { void LateUpdate() => Raise(Unit.Default); }
    public class ObservableFixedUpdateTrigger : MessageTrigger<Unit> { void FixedUpdate() => Raise(Unit.Default); }
    public class ObservableDisableTrigger : MessageTrigger<Unit> { void OnDisable() => Raise(Unit.Default); }
    public class ObservableTriggerEnter2DTrigger : MessageTrigger<Collider2D> { void OnTriggerEnter2D(Collider2D other) => Raise(other); }
    public class ObservableTriggerStay2DTrigger : MessageTrigger<Collider2D> { void OnTriggerStay2D(Collider2D other) => Raise(other); }
    public class ObservableTriggerExit2DTrigger : MessageTrigger<Collider2D> { void OnTriggerExit2D(Collider2D other) => Raise(other); }
    public class ObservableCollisionEnter2DTrigger : MessageTrigger<Collision2D> { void OnCollisionEnter2D(Collision2D other) => Raise(other); }
    public class ObservableCollisionStay2DTrigger : MessageTrigger<Collision2D> { void OnCollisionStay2D(Collision2D other) => Raise(other); }
    public class ObservableParticleTrigger : MessageTrigger<GameObject> { void OnParticleCollision(GameObject other) => Raise(other); }
    public class ObservableCollisionExit2DTrigger : MessageTrigger<Collision2D> { void OnCollisionExit2D(Collision2D other) => Raise(other); }

    /// <summary>
    /// Only state enter and update are streamed in this stub; UniRx's trigger also streams state
    /// exit, move, IK and state-machine enter and exit.
    /// </summary>
    public class ObservableStateMachineTrigger : StateMachineBehaviour
    {
        public class OnStateInfo
        {
            public OnStateInfo(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
            {
                Animator = animator;
                StateInfo = stateInfo;
                LayerIndex = layerIndex;
            }

            public Animator Animator { get; }
            public AnimatorStateInfo StateInfo { get; }
            public int LayerIndex { get; }
        }

        readonly Subject<OnStateInfo> _enter = new Subject<OnStateInfo>();
        readonly Subject<OnStateInfo> _update = new Subject<OnStateInfo>();

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
            => _enter.OnNext(new OnStateInfo(animator, stateInfo, layerIndex));

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
            => _update.OnNext(new OnStateInfo(animator, stateInfo, layerIndex));

        public IObservable<OnStateInfo> OnStateEnterAsObservable() => _enter;
        public IObservable<OnStateInfo> OnStateUpdateAsObservable() => _update;
    }

    public static class ObservableTriggerExtensions
    {
        static T Get<T>(GameObject go) where T : Component => go.GetComponent<T>() ?? go.AddComponent<T>();

        static IObservable<TV> On<T, TV>(Component c) where T : MessageTrigger<TV>
            => c == null || c.gameObject == null ? Observable.Empty<TV>() : Get<T>(c.gameObject).Stream();

        public static IObservable<Unit> OnDestroyAsObservable(this Component c)
            => c == null || c.gameObject == null ? Observable.Return(Unit.Default) : Get<ObservableDestroyTrigger>(c.gameObject).OnDestroyAsObservable();
        public static IObservable<Unit> OnDestroyAsObservable(this GameObject go) => OnDestroyAsObservable(go == null ? null : go.transform);
        public static IObservable<Unit> UpdateAsObservable(this Component c) => On<ObservableUpdateTrigger, Unit>(c);
        /// <summary>
        /// A null GameObject throws here when its transform is read; UniRx checks the GameObject
        /// and returns an empty stream instead.
        /// </summary>
        public static IObservable<Unit> UpdateAsObservable(this GameObject go) => UpdateAsObservable(go.transform);
        public static IObservable<Unit> LateUpdateAsObservable(this Component c) => On<ObservableLateUpdateTrigger, Unit>(c);
        public static IObservable<Unit> FixedUpdateAsObservable(this Component c) => On<ObservableFixedUpdateTrigger, Unit>(c);
        public static IObservable<Unit> OnDisableAsObservable(this Component c) => On<ObservableDisableTrigger, Unit>(c);
        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this Component c) => On<ObservableTriggerEnter2DTrigger, Collider2D>(c);
        public static IObservable<Collider2D> OnTriggerStay2DAsObservable(this Component c) => On<ObservableTriggerStay2DTrigger, Collider2D>(c);
        public static IObservable<Collider2D> OnTriggerExit2DAsObservable(this Component c) => On<ObservableTriggerExit2DTrigger, Collider2D>(c);
        public static IObservable<Collision2D> OnCollisionEnter2DAsObservable(this Component c) => On<ObservableCollisionEnter2DTrigger, Collision2D>(c);
        public static IObservable<Collision2D> OnCollisionStay2DAsObservable(this Component c) => On<ObservableCollisionStay2DTrigger, Collision2D>(c);
        public static IObservable<GameObject> OnParticleCollisionAsObservable(this Component c) => On<ObservableParticleTrigger, GameObject>(c);
        public static IObservable<Collision2D> OnCollisionExit2DAsObservable(this Component c) => On<ObservableCollisionExit2DTrigger, Collision2D>(c);
    }
}
