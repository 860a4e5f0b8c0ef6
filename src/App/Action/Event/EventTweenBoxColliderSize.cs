/*
 * When OnReceive runs, tweens a BoxCollider2D's height by Amount and its y offset to half the new
 * height, over Sec seconds after Delay, using the chosen ease. StartAct is sent when the size
 * tween starts and CompleteAct when it finishes. Nothing happens when no collider is assigned.
 */
namespace LansaNo.App.Action.Event
{
    using System.Collections.Generic;
    using DG.Tweening;
    using UnityEngine;
    using LansaNo.Core;

    public class EventTweenBoxColliderSize : MonoBehaviour, IReceiveMessage
    {
        /// <summary>タンジェントの種類 </summary> 
        [SerializeField]
        private Ease _Ease = DOTween.defaultEaseType;

        /// <summary>BoxCollider </summary> 
        [SerializeField]
        private BoxCollider2D _BoxCollider;

        /// <summary>変形量</summary>
        [SerializeField]
        private float Amount;

        /// <summary>処理時間</summary>
        [SerializeField]
        private float Sec;

        /// <summary>待機時間</summary>
        [SerializeField]
        private float Delay;

        /// <summary>開始アクションリスト</summary>
        [SerializeField]
        private List<GameObject> StartAct;

        /// <summary>終了アクションリスト</summary>
        [SerializeField]
        private List<GameObject> CompleteAct;

        /// <summary>アクションを受け取る</summary>
        public void OnReceive()
        {
            // Colliderがないなら処理を抜ける
            if (_BoxCollider == null)
                return;

            // 変更前の値を取得
            var size = _BoxCollider.size;
            // The target height is based on the size at call time. Any result of zero or less is
            // clamped to 0.01, so a height of 1 with Amount -2 tweens to 0.01.
            var y = size.y + Amount;
            y = (y > 0) ? y : 0.01f;

            // DoTween
            DOTween.To(() => _BoxCollider.size, n => _BoxCollider.size = n, new Vector2(size.x, y), Sec)
                .SetDelay(Delay)
                .SetEase(_Ease)
                .OnStart(() => {
                    StartAct.ForEach(x => { x?.SendEvent(); });
                })
                .OnComplete(() => {
                    CompleteAct.ForEach(x => { x?.SendEvent(); });
                });
            // Setting offset y to half the target height means that, once both tweens end, the box
            // spans local y from 0 up to the new height.
            DOTween.To(() => _BoxCollider.offset, n => _BoxCollider.offset = n, new Vector2(_BoxCollider.offset.x, y / 2), Sec)
                .SetDelay(Delay)
                .SetEase(_Ease);
        }

    }
}
