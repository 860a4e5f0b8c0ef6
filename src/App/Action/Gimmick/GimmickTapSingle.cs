/*
 * On each touch release, sends one event to the next object in _Actions, stepping through the list
 * one tap at a time. Taps are ignored while Time.timeScale is zero.
 */
using UniRx;
using UnityEngine;
using LansaNo.Core;
using LansaNo.Touch;

namespace LansaNo.App.Action.Gimmick
{
    /// <summary>
    /// ギミック: 単体をタップ
    /// </summary>
    [RequireComponent(typeof(Touch2D))]
    public class GimmickTapSingle : MonoBehaviour
    {
        [SerializeField] private System.Collections.Generic.List<GameObject> _Actions;
        [SerializeField] private bool _IsInfinite = false; //真: 等間隔でコールされる(start, end, start, end)

        private int _Count = 0;

        private void Start()
        {
            var touch = GetComponent<IObservableTouchUp>();
            touch?.OnTouchUp()
                .Where(_ => Time.timeScale > 0.0f)
                .Subscribe(_ =>
                {
                    if (_Count < _Actions.Count)
                    {
                        _Actions[_Count]?.SendEvent();
                    }
                    _Count++;
                    // With 3 actions and _IsInfinite true, taps send 0, 1, 2, 0, 1 and so on. When
                    // it is false the count keeps rising past the end and later taps send nothing.
                    if ((_IsInfinite == true) && (_Count == _Actions.Count))
                    {
                        _Count = 0;
                    }
                });
        }
    }
}
