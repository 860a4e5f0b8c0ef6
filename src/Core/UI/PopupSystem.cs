namespace LansaNo.Core.UI
{
    using System;
    using System.Collections.Generic;
    using UniRx;
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// What a popup is opened with: a parameter of any type and the actions run on close, decide
    /// and cancel. The open popup sets itself as UIBase.
    /// </summary>
    public class PopupParam
    {
        object _Param;
        UnityAction _Close;
        UnityAction _Decide;
        UnityAction _Cancel;
        UnityAction _Closed;
        bool _IsClosed;

        public UIBase UIBase { get; set; }

        /// <summary>True from the popup's Close until its fade-out has ended.</summary>
        public bool IsClosing => UIBase != null && !UIBase.IsShow && !_IsClosed;

        public PopupParam SetParam<T>(T param)
        {
            _Param = param;
            return this;
        }

        public T GetParam<T>()
        {
            return _Param is T param ? param : default(T);
        }

        public PopupParam SetClose(UnityAction closeCommand)
        {
            _Close = closeCommand;
            return this;
        }

        public PopupParam SetDecide(UnityAction decideCommand)
        {
            _Decide = decideCommand;
            return this;
        }

        public PopupParam SetCancel(UnityAction cancelCommand)
        {
            _Cancel = cancelCommand;
            return this;
        }

        /// <summary>No caller sets an open action; the popup calls this when its fade-in ends.</summary>
        public void CallOpen() { }
        public void CallClose()
        {
            _IsClosed = true;
            _Close?.Invoke();
            _Closed?.Invoke();
        }

        /// <summary>Runs the action once this param's popup has closed.</summary>
        public void OnClosed(UnityAction action) => _Closed += action;
        public void CallDecide() => _Decide?.Invoke();
        public void CallCancel() => _Cancel?.Invoke();
    }

    /// <summary>
    /// Opens popups by the name of their UIBase type: every active UIBase hears the request and the
    /// one of that name opens with the param.
    /// </summary>
    public abstract class PopupSystem : Singleton<PopupSystem>
    {
        public class PopupRequest
        {
            public string Param0 { get; set; }
            public PopupParam Param1 { get; set; }
        }

        readonly Subject<PopupRequest> _StreamPopup = new Subject<PopupRequest>();
        readonly Dictionary<string, PopupParam> _Shown = new Dictionary<string, PopupParam>();

        public IObservable<PopupRequest> StreamPopup => _StreamPopup;

        /// <summary>
        /// Returns the param the popup opens with: the one given, or a new one. A popup asked to
        /// open while it is still closing opens the frame after its close is done.
        /// </summary>
        public PopupParam Show(string name, PopupParam param = null)
        {
            param = param ?? new PopupParam();
            PopupParam shown;
            if (_Shown.TryGetValue(name, out shown) && shown.IsClosing)
            {
                shown.OnClosed(() => Observable.NextFrame().Subscribe(_ => Show(name, param)).AddTo(this));
                return param;
            }
            _Shown[name] = param;
            _StreamPopup.OnNext(new PopupRequest { Param0 = name, Param1 = param });
            return param;
        }

        protected virtual void OnEnable()
        {
            if (Instance == this)
            {
                DontDestroyOnLoad(gameObject);
            }
        }
    }
}
