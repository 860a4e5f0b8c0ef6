/*
 * Treats the first touch released on this object as a mistake. A marker appears at the touch point
 * and shrinks from double size to normal over 0.3 seconds, then the UI manager shows game over.
 * The same touch also emits on the stream exposed through IObservableDefault, so other objects can
 * react to it.
 */
using System;
using UnityEngine;
using LansaNo.Utility;
using LansaNo.Touch;
using LansaNo.App.Manager;
using LansaNo.Core;
using UniRx;
using UniRx.Triggers;


namespace LansaNo.App.Action.Gimmick
{
    [RequireComponent(typeof(Touch2D))]
    public class Stage15 : MonoBehaviour,IObservableDefault
    {
        [SerializeField] private GameObject _Mistake;
        /// <summary>
        /// OnStream creates this lazily. It stays null until something asks for the stream, so a
        /// touch before that emits nothing.
        /// </summary>
        private Subject<Unit> _StreamDead = null;

        private void Start()
        {
            var stream = GetComponent<IObservableTouchUp>();
            stream?.OnTouchUp()
                .Where(_ => this.enabled)
                .Where(_ => Time.timeScale > 0f)
                .Take(1)
                .Subscribe(pos =>
                {
                    _Mistake.SetActive(true);
                    _Mistake.transform.position = pos;
                    _Mistake.transform.localScale = Vector3.one * 2f;
                    LeanTween.scale(_Mistake, Vector3.one, 0.3f)
                        .setOnComplete(() =>
                        {
                            UIManager.Instance.ShowGameOver(this);
                        });

                    // This emits right away, before the scale tween finishes and before the
                    // game-over screen appears.
                    _StreamDead?.OnNext(Unit.Default);
                });
        }
        
        IObservable<Unit> IObservableDefault.OnStream()
        {
            return _StreamDead ?? (_StreamDead = new Subject<Unit>());
        }
        
    }
}
