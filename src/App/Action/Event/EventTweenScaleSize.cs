/*
 * Scales each Target entry's objects to _Scale over _Sec after _Delay. When a pivot other than
 * Center or Middle is chosen, it also tweens a relative position offset derived from the scale
 * change. StartAct goes out after _Delay and CompleteAct a further _Sec later. _IsComplete blocks
 * overlapping runs from the start of a call until CompleteAct has been sent, and a null _Target
 * list makes OnReceive return at once.
 */
namespace LansaNo.App.Action.Event
{
    using System;
    using System.Collections.Generic;
    using DG.Tweening;
    using UnityEngine;
    using LansaNo.Core;
    public class EventTweenScaleSize : MonoBehaviour, IReceiveMessage
    {
        /// <summary>(Inspector)X軸の基準の列挙体 </summary>
        public enum PivotX
        {
            Center,
            Left,
            Right
        }

        /// <summary>(Inspector)Y軸の基準の列挙体 </summary>
        public enum PivotY
        {
            Middle,
            Top,
            Bottom
        }

        /// <summary>ターゲットクラス </summary>
        [Serializable]
        public class Target
        {
            public GameObject _GameObject;              // ターゲットオブジェクト
            public List<GameObject> _GameObjects;              // ターゲットオブジェクトリスト
            public Ease _Ease;                      // 処理の種類
            public Vector2 _Scale;                  // 処理後のサイズ
            public PivotX _PivotX;                  // X軸の中心
            public PivotY _PivotY;                  // Y軸の中心
        }

        /// <summary>ターゲットクラスをリストで持つ </summary> 
        [SerializeField]
        private List<Target> _Target;

        /// <summary>処理秒数 </summary> 
        [SerializeField]
        private float _Sec;

        /// <summary>待機時間</summary>
        [SerializeField]
        private float _Delay;

        /// <summary>開始コマンド</summary>
        [SerializeField]
        private List<GameObject> _StartAct;

        /// <summary>完了コマンド</summary>
        [SerializeField]
        private List<GameObject> _CompleteAct;

        /// <summary>完了判定</summary>
        private bool _IsComplete = true;
        /// <summary>アクションを受け取る</summary>
        public void OnReceive()
        {
            // 完了していないなら処理を抜ける
            if (!_IsComplete || _Target == null)
                return;

            _IsComplete = false;
            
            // Action
            Action<GameObject, Ease, Vector2, PivotX, PivotY> act =
                (obj, ease, scale, px, py) => {
                    // Null objects are skipped. The scale difference used for the offset comes
                    // from localScale at call time, before the tween begins after _Delay.
                    if(obj != null)
                    {
                        // スケール変更
                        obj.transform.DOScale(scale, _Sec)
                        .SetDelay(_Delay)
                        .SetEase(ease);

                        // 基準が中心でなければ位置を修正
                        if (px != PivotX.Center || py != PivotY.Middle)
                        {
                            // 縮小排他すると、サイズ変更時の左右の揺れを修正するための値
                            var x = 0f;
                            // An axis left at Center or Middle keeps an offset of 0, so the
                            // relative move shifts only along the axis whose pivot was changed.
                            var y = 0f;

                            // 軸修正
                            if(px == PivotX.Left)
                            {
                                // Example: growing localScale.x from 1 to scale.x 2 with Left
                                // gives x = (1 / 2) * 3 = 1.5, a rightward move. Right gives -1.5,
                                // and shrinking flips the sign.
                                x = ((scale.x - obj.transform.localScale.x) / 2) * 3;
                            }
                            else if(px == PivotX.Right)
                            {
                                x = -((scale.x - obj.transform.localScale.x) / 2) * 3;
                            }

                            // 軸修正
                            if (py == PivotY.Bottom)
                            {
                                // Example: growing localScale.y from 1 to scale.y 3 with Bottom
                                // gives y = 2 * 2 = 4, an upward move, while Top gives -4.
                                y = (scale.y - obj.transform.localScale.y) * 2;
                            }
                            else if (py == PivotY.Top)
                            {
                                y = -(scale.y - obj.transform.localScale.y) * 2;
                            }


                            // Vector型で軸を確定
                            var offset = new Vector2(x, y);

                            // ずれる大きさを修正し中心を戻る
                            obj.transform.DOMove(offset, _Sec)
                                .SetRelative()
                                .SetDelay(_Delay)
                                .SetEase(ease);
                        }
                    }
                };
            
            // リスト内のアクションを逐次実行
            _Target.ForEach(x => {
                // ターゲット
                act(x._GameObject, x._Ease, x._Scale, x._PivotX, x._PivotY);
                // The entry's _GameObject and each of its _GameObjects get the same ease, scale
                // and pivots; null elements are skipped inside act.
                foreach (var obj in x._GameObjects)
                {
                    act(obj, x._Ease, x._Scale, x._PivotX, x._PivotY);
                }
            });
            DOVirtual.DelayedCall(_Delay, () => {
                _StartAct.ForEach(x => { x?.SendEvent(); });
            }, true)
            .OnComplete(() => {
                DOVirtual.DelayedCall(_Sec, () =>
                {
                    // With _Delay 0.5 and _Sec 1, this runs about 1.5 seconds after OnReceive and
                    // reopens the component to new calls.
                    _CompleteAct.ForEach(x => { x?.SendEvent(); });
                    _IsComplete = true;
                }, true);
            });
       }
    }
}
