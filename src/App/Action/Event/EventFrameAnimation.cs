/*
 * Shows or hides this object with a short pop animation, switching direction each time OnReceive
 * runs. Showing moves it from _StartTrans to its rest position and scale while fading in; hiding
 * reverses this and deactivates it. LeanTween drives the motion, and a UniRx delay of the same Sec
 * length marks the end, clearing IsPlaying and sending the finish messages. Start messages go out
 * at once. _IsShow holds the current direction: it is set when showing begins but cleared only
 * when hiding ends.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Linq;
using UniRx;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventFrameAnimation : MonoBehaviour, IReceiveMessage
    {
        /// <summary>
        /// Scale of the hidden state. The show animation starts from 0.3 instead.
        /// </summary>
        private const float ScaleMin = 0.1f;
        private const float Sec = 0.2f;

        [SerializeField] private Transform _StartTrans;
        [SerializeField] private bool _IsEvent;
        [SerializeField] private bool _IsHide;
        [SerializeField] private List<GameObject> _ShowStartMessage;
        [SerializeField] private List<GameObject> _ShowFinishMessage;
        [SerializeField] private List<GameObject> _HideStartMessage;
        [SerializeField] private List<GameObject> _HideFinishMessage;
        public bool IsPlaying { get; set; }

        private Vector3 _DefaultPos;
        private Vector3 _DefaultScale;
        private bool _IsShow;
        /// <summary>
        /// Holds the pending finish delay. Assigning a new one disposes the previous one, so only
        /// the latest trigger's finish runs.
        /// </summary>
        private readonly SerialDisposable _Finish = new SerialDisposable();

        void Start()
        {
            _IsShow = true;
            // Rest position and scale are captured before any hiding, so they come from the scene
            // setup. With _IsHide the object starts shrunk at _StartTrans and inactive.
            _DefaultPos = transform.position;
            _DefaultScale = transform.localScale;
            if (_IsHide)
            {
                gameObject.transform.position = _StartTrans.position;
                gameObject.transform.localScale = Vector3.one * ScaleMin;
                _IsShow = false;
                IsPlaying = false;
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// IsPlaying stays true until the Sec delay ends; a trigger during that time cancels the
        /// running tweens and their finish, and reverses from the current mid-tween state.
        /// </summary>
        public void OnReceive()
        {
            IsPlaying = true;
            // Stops tweens still running on this object, so the new ones start from its current
            // mid-animation state.
            LeanTween.cancel(gameObject);
            if (!_IsShow)
            {
                _IsShow = true;
                transform.position = _StartTrans.position;
                transform.localScale = Vector3.one * 0.3f;
                gameObject.SetActive(true);
                LeanTween.move(gameObject, _DefaultPos, Sec);
                LeanTween.scale(gameObject, _DefaultScale, Sec);
                LeanTween.alpha(gameObject, 1.0f, Sec);
                _Finish.Disposable = Observable.ReturnUnit()
                    .Delay(System.TimeSpan.FromSeconds(Sec))
                    .Take(1)
                    .Subscribe(_ => {
                        IsPlaying = false;
                        _ShowFinishMessage.ForEach(x => {
                            if (!(x is null))
                            {
                                x.SendEvent();
                            }
                        });
                        LeanTween.alpha(gameObject, 1.0f, 0);
                    });
                _ShowStartMessage.ForEach(x => {
                    if (!(x is null))
                    {
                        x.SendEvent();
                    }
                });
                return;
            }
            LeanTween.move(gameObject, _StartTrans.position, Sec);
            LeanTween.scale(gameObject, Vector3.one * ScaleMin, Sec);
            LeanTween.alpha(gameObject, 0.0f, Sec);
            _Finish.Disposable = Observable.ReturnUnit()
                .Delay(System.TimeSpan.FromSeconds(Sec))
                .Take(1)
                .Subscribe(_ => {
                    // _IsShow is cleared only here, so a trigger during hiding still finds it true
                    // and restarts the hide from the current state.
                    _IsShow = false;
                    IsPlaying = false;
                    gameObject.SetActive(false);
                    _HideFinishMessage.ForEach(x => {
                        if (!(x is null))
                        {
                            x.SendEvent();
                        }
                    });
                });
            _HideStartMessage.ForEach(x => {
                if (!(x is null))
                {
                    x.SendEvent();
                }
            });
            return;
        }
    }
}
