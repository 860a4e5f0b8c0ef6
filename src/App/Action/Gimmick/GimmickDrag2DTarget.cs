/*
 * Lets this object be dragged by its own drag components, keeping the grab offset. It sends
 * _StartEvent when a drag starts and _EndEvent when it ends. When _IsReturn is set, a release
 * tweens the object back to where the drag began. The shared isReturning flag blocks all drag
 * input during that 0.3 s tween.
 */
using UnityEngine;
using LansaNo.Core;
using UniRx;
using UniRx.Triggers;
using LansaNo.Touch;

namespace LansaNo.App.Action.Gimmick
{
    [RequireComponent(typeof(Drag2D))]
    public class GimmickDrag2DTarget : MonoBehaviour
    {
        [SerializeField] private bool _IsReturn = false;
        [SerializeField] private GameObject _StartEvent = null;
        [SerializeField] private GameObject _EndEvent = null;


        private void Start()
        {
            // Set only while the return tween runs. Every handler filters on it, so a drag can't
            // start mid-return.
            bool isReturning = false;
            Vector3 offset = Vector3.zero;
            Vector3 startPos = Vector3.zero;
            // ドラッグスタート
            var dragStart = GetComponent<IObservableDragStart>();
            if (dragStart != null)
            {
                dragStart.OnDragStart()
                    .Where(_ => enabled)
                    .Where(_ => Time.timeScale > 0)
                    .Where(_ => { return !isReturning; })
                    .Subscribe(pos =>
                    {
                        // Saved here so a return goes back to where this drag started, not where
                        // the object was first placed.
                        startPos = transform.position;
                        offset = pos - transform.position;
                        _StartEvent?.SendEvent();
                    });
            }


            // ドラッグ
            var drag = GetComponent<IObservableDrag>();
            if (drag != null)
            {
                drag.OnDrag()
                    .Where(_ => enabled)
                    .Where(_ => Time.timeScale > 0)
                    .Where(_ => { return !isReturning; })
                    .Subscribe(pos =>
                    {
                        transform.position = pos - offset;
                    });
            }

            // ドラッグ終了
            var dragEnd = GetComponent<IObservableDragEnd>();
            // Without an end source there is no return and no _EndEvent, but start and move still
            // work.
            if (dragEnd == null) return;
            dragEnd.OnDragEnd()
                .Where(_ => enabled)
                .Where(_ => Time.timeScale > 0)
                .Where(_ => { return !isReturning; })
                .Subscribe(_ =>
                {
                    if (_IsReturn)
                    {
                        isReturning = true;
                        // The flag clears only when the tween completes.
                        LeanTween.move(gameObject, startPos, 0.3f).setOnComplete(() => isReturning = false);
                    }

                    // Sent whether or not the object returns.
                    _EndEvent?.SendEvent();
                });
        }
    }
}
