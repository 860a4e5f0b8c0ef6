/*
 * Turns a long tap or a swipe on this object into one of three events. Input is ignored while the
 * game is paused or when the touch is below a minimum world height. The drag-start handler records
 * a position, and the drag handler measures the swipe from it. Whichever gesture qualifies first
 * disables the component. Every stream filters on enabled, so no second event fires.
 */
using UnityEngine;
using LansaNo.Touch;
using UniRx;
using UniRx.Triggers;
using LansaNo.Core;
using LansaNo.Utility;

namespace LansaNo.App.Action.Gimmick
{
    [RequireComponent(typeof(Drag2DNoCollider))]
    [RequireComponent(typeof(LongTap))]
    public class Stage14 : MonoBehaviour
    {
        /// <summary>
        /// This is the minimum world-space distance from the recorded start before a drag counts as
        /// a swipe.
        /// </summary>
        [SerializeField] private float _SwipeDistance = 1f;
        /// <summary>
        /// Gestures with a world Y below this are ignored. For the long tap, the Y comes from the
        /// current mouse position rather than from the stream value.
        /// </summary>
        [SerializeField] private float _MinY = 5f;
        [SerializeField] private GameObject _LongTapEvent;
        [SerializeField] private GameObject _RightSwipeEvent;
        [SerializeField] private GameObject _LeftSwipeEvent;


        private void Start()
        {
            var stream = GetComponent<IObservableLongTap>();
            stream?.OnLongTap()
                .Where(_ => enabled)
                .Where(_ => Time.timeScale > 0f)
                .Select(_ => (Vector2) Camera.main.ScreenToWorldPoint(Input.mousePosition))
                .Where(x => x.y >= _MinY)
                .Subscribe(_ =>
                {
                    enabled = false;
                    _LongTapEvent.SendEvent();
                });

            // The drag-start and drag handlers share this value. A drag that starts below _MinY
            // does not update it, so the previous value remains (at first the origin).
            var startPos = Vector3.zero;
            var dragStart = GetComponent<IObservableDragStart>();
            dragStart?.OnDragStart()
                .Where(_ => this.enabled)
                .Where(_ => Time.timeScale > 0f)
                .Where(x => x.y >= _MinY)
                .Subscribe(pos => { startPos = pos; });

            var drag = GetComponent<IObservableDrag>();
            drag?.OnDrag()
                .Where(_ => this.enabled)
                .Where(_ => Time.timeScale > 0f)
                .Where(pos => Vector3.Distance(startPos, pos) >= _SwipeDistance)
                .Where(x => x.y >= _MinY)
                .Subscribe(pos =>
                {
                    enabled = false;
                    // A drag that ends at exactly the start X counts as right. For example, a
                    // start x of 2 and a current x of 2 sends the right event.
                    if (pos.x >= startPos.x)
                        _RightSwipeEvent.SendEvent();
                    else
                        _LeftSwipeEvent.SendEvent();
                });
        }
    }
}
