/*
 * Makes this transform follow drags reported by the separate _DragObject, keeping the grab offset.
 * A drag is ignored while this component is disabled or time is paused. Each drag interface is
 * optional, and with no _DragObject nothing is subscribed.
 */
using UniRx;
using UnityEngine;
using LansaNo.Touch;

namespace LansaNo.App.Action.Gimmick
{
    public class GimmickDrag2DLongTap : MonoBehaviour
    {
        [SerializeField] private GameObject _DragObject = null;

        private void Start()
        {
            // Shared by the start and drag handlers. E.g. object at (2,0), touch at (3,1) gives
            // offset (1,1), so dragging to (5,1) puts the object at (4,0).
            Vector3 offset = Vector3.zero;
            // ドラッグスタート
            // ドラッグ
            if (_DragObject?.GetComponent<IObservableDragStart>() is { } dragStartObject)
            {
                dragStartObject.OnDragStart()
                    .Where(_ => enabled)
                    .Where(_ => Time.timeScale > 0)
                    .Subscribe(pos =>
                    {
                        offset = pos - transform.position;
                    });
            }

            if (_DragObject?.GetComponent<IObservableDrag>() is { } dragObject)
            {
                dragObject.OnDrag()
                    .Where(_ => enabled)
                    .Where(_ => Time.timeScale > 0)
                    .Subscribe(pos =>
                    {
                        transform.position = pos - offset;
                    });
            }

            // ドラッグ終了
            if (_DragObject?.GetComponent<IObservableDragEnd>() is { } dragEndObject)
            {
                dragEndObject.OnDragEnd()
                    .Where(_ => enabled)
                    .Where(_ => Time.timeScale > 0)
                    .Subscribe();
            }
        }
    }
}
