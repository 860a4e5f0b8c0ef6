/*
 * Moves every GameObject named by each Data entry over Sec seconds after Delay, with that entry's
 * ease: to MovePos, or by MovePos when IsRelative is set. StartAct is sent after Delay and
 * CompleteAct a further Sec later. IsComplete blocks new calls from the start of a run until
 * CompleteAct has been sent, so an OnReceive made while a run is in progress is ignored.
 */
namespace LansaNo.App.Action.Event
{
    using System.Collections.Generic;
    using DG.Tweening;
    using UnityEngine;
    using LansaNo.Core;
    using LansaNo.Utility;

    public class EventTweenMovePos : MonoBehaviour, IReceiveMessage
    {
        /// <summary>Dataクラス </summary> 
        [System.Serializable]
        public class Data
        {
            public GameObject _GameObject;
            public List<GameObject> _Targets;
            public Ease _EaseType;
            public Vector2 MovePos;
            public bool IsRelative;
        }

        /// <summary>(Inspector)ターゲット配列</summary>
        [SerializeField]
        private List<Data> _GameObjects;

        /// <summary>(Inspector)秒数指定任意</summary>
        [SerializeField]
        private float Sec;

        /// <summary>(Inspector)待機時間</summary>
        [SerializeField]
        private float Delay;

        /// <summary>開始アクションリスト</summary>
        [SerializeField] 
        private List<GameObject> StartAct;

        /// <summary>修了アクションリスト</summary>
        [SerializeField]
        private List<GameObject> CompleteAct;

        /// <summary>完了判定</summary>
        private bool IsComplete = true;

        /// <summary>アクションを受け取る</summary>
        public void OnReceive()
        {
            // 完了していないなら処理を抜ける
            if (!IsComplete)
                return;

            IsComplete = false;
            _GameObjects.ForEach(x => {

                // IsRelativeで判断
                if (!x.IsRelative)
                {
                    // DoMoveStandard
                    System.Action<GameObject> act = (obj) => {
                        if (obj != null)
                        {
                            // MovePos converts to a Vector3 with z 0, so an absolute move also
                            // sets the world z position to 0.
                            obj.transform.DOMove(x.MovePos, Sec)
                                .SetDelay(Delay)
                                .SetEase(x._EaseType);
                        }
                    };

                    // ターゲット
                    act(x._GameObject);
                    foreach (var obj in x._Targets)
                    {
                        act(obj);
                    }
                }
                else
                {
                    // DoMoveRelative
                    System.Action<GameObject> act = (obj) => {
                        if (obj != null)
                        {
                            // With SetRelative, the end point is the current position plus
                            // MovePos. For example, an object at (1, 2) with MovePos (3, 0) ends
                            // at (4, 2).
                            obj.transform.DOMove(x.MovePos, Sec)
                                .SetDelay(Delay)
                                .SetEase(x._EaseType)
                                .SetRelative();
                        }
                    };

                    // ターゲット
                    act(x._GameObject);
                    foreach (var obj in x._Targets)
                    {
                        act(obj);
                    }
                }
            });

            // リスト内のアクションを逐次実行
            DOVirtual.DelayedCall(Delay, () => {
                StartAct.ForEach(x => { x?.SendEvent(); });
            })
            .OnComplete(() => {
                DOVirtual.DelayedCall(Sec, () => {
                    CompleteAct.ForEach(x => { x?.SendEvent(); });
                    // IsComplete returns to true here, Delay plus Sec after the call, and from
                    // then on the next OnReceive can start a new run.
                    IsComplete = true;
                }, true);
            });
        }
    }
}
