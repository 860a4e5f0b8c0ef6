/*
 * Rotates each Target entry's _Target and _Targets to _Rotate, or by it when _IsRelative is set,
 * over _Sec after _Delay with the entry's ease. _CompleteAct is sent once _Sec plus _Delay seconds
 * have passed. That completion timer is a UniRx timer separate from the tweens and tied to this
 * component through AddTo, so destroying the component before it fires cancels the send.
 */
namespace LansaNo.App.Action.Event
{
    using System;
    using System.Collections.Generic;
    using DG.Tweening;
    using UnityEngine;
    using UniRx;
    using LansaNo.Core;

    public class EventTweenRotate : MonoBehaviour, IReceiveMessage
    {
        /// <summary>Targetクラス </summary> 
        [System.Serializable]
        public class Target
        {
            public GameObject _Target;              // ターゲット
            public List<GameObject> _Targets;              // ターゲットリスト
            public Ease _Ease;                      // 処理の種類
            public Vector3 _Rotate;                 // 処理後の回転軸
            public bool _IsRelative;                // 角度の継承
        }

        /// <summary>ターゲットクラスリスト </summary> 
        [SerializeField]
        private List<Target> _TargetList;

        /// <summary>処理秒数 </summary> 
        [SerializeField]
        private float _Sec;

        /// <summary>待機時間</summary>
        [SerializeField]
        private float _Delay;

        /// <summary>完了命令</summary>
        [SerializeField]
        private List<GameObject> _CompleteAct;

        /// <summary>アクションを受け取る</summary>
        public void OnReceive()
        {
            // リスト内の処理を一律で実行
            _TargetList.ForEach(x => {
                
                // 代入
                var targetRotate = x._Rotate;
                var ease = x._Ease;
                var isRelative = x._IsRelative;

                // ターゲット
                if (x._Target != null)
                {
                    // RotateMode.Fast takes the shortest route, so going from 0 to 270 degrees on
                    // one axis turns 90 degrees the other way.
                    x._Target.transform.DORotate(targetRotate, _Sec, RotateMode.Fast)
                        .SetDelay(_Delay)
                        .SetEase(ease)
                        .SetRelative(isRelative);
                }

                // ターゲットリスト
                foreach(var obj in x._Targets)
                {
                    if (obj != null)
                    {
                        obj.transform.DORotate(targetRotate, _Sec, RotateMode.Fast)
                            .SetDelay(_Delay)
                            .SetEase(ease)
                            .SetRelative(isRelative);
                    }
                }
            });
            
            // 処理待機
            Observable.Timer(TimeSpan.FromSeconds(_Sec + _Delay))
                .Subscribe(_ => {
                    // Nothing blocks a second OnReceive while this timer is pending, so each call
                    // schedules its own _CompleteAct send.
                    _CompleteAct.ForEach(x => { x?.SendEvent(); });
                })
                .AddTo(this);
        }
    }
}
