/*
 * Counts an integer from _StartingTime toward _EngingTime, one step per second, after an initial
 * _Delay. Each value is written to an optional Text, and on each tick SendEvent is called on the
 * _SecAct entry whose index matches the tick number. The coroutine starts from Start unless
 * _IsEvent is set; in that case the first OnReceive starts it instead.
 */
namespace LansaNo.App.Action.Event
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using KoganeUnityLib;
    using LansaNo.Core;
    public class EventTimer : MonoBehaviour , IReceiveMessage
    {
        /// <summary>Typeの列挙体 </summary> 
        public enum Type
        {
            Subtraction,    //減算
            Addition,       //加算
        }

        /// <summary>起動条件 </summary> 
        [SerializeField]
        private bool _IsEvent;

        /// <summary>計算種別 </summary> 
        [SerializeField]
        private Type _Type;

        /// <summary>開始時点 </summary> 
        [SerializeField]
        private int _StartingTime;

        /// <summary>終了時点 </summary> 
        [SerializeField]
        private int _EngingTime;

        /// <summary>全体の待機時間</summary>
        [SerializeField]
        private float _Delay;

        /// <summary>表示テキスト</summary>
        [SerializeField]
        private Text _TextNum;

        /// <summary>アクション配列</summary>
        [SerializeField, HideInInspector]
        private List<GameObject> _SecAct = new List<GameObject>();

        /// <summary>Timer Value</summary>
        private int _Timer;

        /// <summary>間隔</summary>
        private const float _Interval = 1;

        /// <summary>初期化</summary> 
        private void Start()
        {
            // valの取得
            _Timer = _StartingTime;

            // イベントが起動条件なら処理しない
            if (!_IsEvent)
            {
                // Example: Subtraction from 3 to 0 shows 3, 2, 1 and 0 a second apart and sends
                // _SecAct[0] through _SecAct[3], where those entries exist. A start value that
                // already fails the loop test shows nothing and sends nothing.
                StartCoroutine(Timer());
            }
        }

        /// <summary>タイマー </summary> 
        private IEnumerator Timer()
        {
            // 全体の待機を処理
            yield return new WaitForSeconds(_Delay);

            // インデックス
            var index = 0;

            // ループ
            while ((_Type == Type.Subtraction) ? _Timer >= _EngingTime : _Timer <= _EngingTime)
            {
                // アクションを送信
                if (index < _SecAct.Count) _SecAct[index]?.SendEvent();

                // インデックスを加算
                index++;

                // テキストを更新
                if (_TextNum != null)
                {
                    // The value is written before the one-second wait and stepped after it. As a
                    // result, the last number displayed is the final value that passed the loop
                    // test.
                    _TextNum.text = $"{_Timer}";
                }

                // ウェイト
                yield return new WaitForSeconds(_Interval);

                // 計算の種別で処理を分ける
                _Timer = (_Type == Type.Subtraction) ? _Timer - 1 : _Timer + 1;
            }
        }

        /// <summary>アクションを受け取る</summary>
        public void OnReceive()
        {
            if (_IsEvent)
            {
                StartCoroutine(Timer());

                // Clearing the flag makes OnReceive a one-shot start, so later calls return
                // without launching another coroutine.
                _IsEvent = false;
            }
        }
    }
}
