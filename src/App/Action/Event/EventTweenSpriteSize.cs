/*
 * Tweens a sprite renderer's size toward a configured target whenever a message arrives, and fires
 * the events of two lists of game objects at the tween's start and end. OnReceive is the only
 * entry point, and each call builds a new tween that starts from whatever size the renderer has at
 * that moment.
 */
namespace LansaNo.App.Action.Event
{
    using System.Collections.Generic;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class EventTweenSpriteSize : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private SpriteRenderer _SpriteRenderer;
        [SerializeField] private List<GameObject> StartAct;
        [SerializeField] private List<GameObject> CompleteAct;
        [SerializeField] private Vector2 _Size = Vector2.zero;
        [SerializeField] private Ease _Ease = DOTween.defaultEaseType;
        [SerializeField] private float Sec;
        [SerializeField] private float Delay;

        public void OnReceive()
        {
            // Without a renderer there is nothing to resize, so no tween is built and neither
            // event list fires.
            if (_SpriteRenderer == null)
            {
                return;
            }

            // The getter and setter read and write the renderer's size on each tween update,
            // moving it from its current value to _Size over Sec seconds.
            DOTween
                .To(() =>
                {
                    return _SpriteRenderer.size;
                }, n =>
                {
                    _SpriteRenderer.size = n;
                }, _Size, Sec)
                .SetDelay(Delay)
                .SetEase(_Ease)
                .OnStart(() =>
                {
                    // OnStart runs once the Delay has passed, not when OnReceive is called; null
                    // entries in the list are skipped.
                    StartAct.ForEach(x =>
                    {
                        x?.SendEvent();
                    });
                })
                .OnComplete(() =>
                {
                    CompleteAct.ForEach(x =>
                    {
                        x?.SendEvent();
                    });
                });
        }
    }
}
