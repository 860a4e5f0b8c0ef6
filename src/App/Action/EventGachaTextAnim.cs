/*
 * Hops a UI element along _Dir and back. It does this by swapping the _Update delegate between
 * state methods, and one UniRx update subscription set up in Start runs that delegate each frame.
 * The cycle is a delay, then _Loop jump-and-fall hops, then one of two endings. Without
 * _IsWaitReceive it pauses for _WaitSec and hops again; with it, it stops until
 * IReceiveMessage.OnReceive restarts the cycle from the delay. _ReceiveObj are signalled at the
 * end of the delay and at the end of each wait. _Timer is the one clock all states share, and each
 * state resets it to 0 when it hands over.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using LansaNo.Utility;

namespace LansaNo.App.Action
{
    /// <summary>
    /// テキストアニメ
    /// </summary>
    public class EventGachaTextAnim : MonoBehaviour, IReceiveMessage
    {
        /// <summary>
        /// Only the direction counts, since it is normalized before use; the default zero vector
        /// normalizes to zero, so the element does not move.
        /// </summary>
        [SerializeField]
        Vector2 _Dir = Vector2.zero;

        [SerializeField]
        float _WaitSec = 2;

        [SerializeField]
        float _JumpSec = 0.2f;

        [SerializeField]
        float _FallSec = 0.4f;

        /// <summary>
        /// Hop height in anchored-position units, measured along the normalized _Dir.
        /// </summary>
        [SerializeField]
        float _MoveDist = 10;

        /// <summary>
        /// Hops per cycle. Values of 0 and 1 both give a single hop, because the count is
        /// incremented before it is compared.
        /// </summary>
        [SerializeField]
        int _Loop = 1;

        [SerializeField]
        float _DelaySec = 0;

        /// <summary>
        /// When true, nothing moves until OnReceive, and each cycle ends in a stop instead of a
        /// wait.
        /// </summary>
        [SerializeField]
        bool _IsWaitReceive = false;

        [SerializeField]
        GameObject[] _ReceiveObj;

        UnityEngine.RectTransform _Rect;
        UnityAction _Update = Utility.Utility.Nothing;
        Vector2 _BasePos;
        float _Timer;
        int _LoopCount;

        // 起床時
        void Awake()
        {
            _Rect = GetComponent<RectTransform>();
        }

        // 開始時
        void Start()
        {
            // The rest position is read in Start, after Awake has cached the RectTransform; every
            // hop lerps from this point and back to it.
            _BasePos = _Rect.anchoredPosition;
            if (!_IsWaitReceive)
            {
                _Update = UpdateDelay;
            }
            // 繰り返し
            this.UpdateAsObservable().Subscribe(_ =>
            {
                _Update();
            });
        }
        
        /// <summary>
        /// 受け取りイベント実行
        /// </summary>
        void SendEvent()
        {
            if (_ReceiveObj != null && _ReceiveObj.Length > 0)
            {
                foreach (var obj in _ReceiveObj)
                {
                    obj.SendEvent();
                }
            }
        }

        /// <summary>
        /// 遅延
        /// </summary>
        void UpdateDelay()
        {
            _Timer += Time.deltaTime;
            if (_Timer >= _DelaySec)
            {
                _Timer = 0;
                _Update = UpdateJump;
                SendEvent();
            }
        }

        /// <summary>
        /// 移動
        /// </summary>
        void UpdateJump()
        {
            var sec = _JumpSec;
            // 繰り返して
            _Timer = Mathf.Min(_Timer + Time.deltaTime, sec);
            // The timer is clamped to sec, so t ends at exactly 1 and the element lands on the
            // peak. For example, 0.1 s into a 0.2 s jump with distance 10, it sits 5 units along
            // _Dir.
            _Rect.anchoredPosition = Vector2.Lerp(_BasePos, _BasePos + _Dir.normalized * _MoveDist, _Timer / sec);
            if (_Timer >= sec)
            {
                // 終わったら次へ
                _Timer = 0;
                _Update = UpdateFall;
            }
        }

        /// <summary>
        /// 下移動
        /// </summary>
        void UpdateFall()
        {
            var sec = _FallSec;
            // 繰り返して
            _Timer = Mathf.Min(_Timer + Time.deltaTime, sec);
            _Rect.anchoredPosition = Vector2.Lerp(_BasePos + _Dir.normalized * _MoveDist, _BasePos, _Timer / sec);
            if (_Timer >= sec)
            {
                // 終わったら次へ
                _Timer = 0;
                _LoopCount++;
                // With _Loop 2, the first fall leaves the count at 1 and goes back to the jump.
                // The second fall reaches 2, resets the count to 0 and ends the cycle.
                if (_LoopCount >= _Loop)
                {
                    // 終わり
                    _LoopCount = 0;
                    if (_IsWaitReceive)
                    {
                        _Update = Utility.Utility.Nothing;  // 停止
                    }
                    else
                    {
                        _Update = UpdateWait;
                    }
                }
                else
                {
                    _Update = UpdateJump;
                }
            }
        }

        /// <summary>
        /// 待機
        /// </summary>
        void UpdateWait()
        {
            var sec = _WaitSec;
            // 繰り返して
            _Timer = Mathf.Min(_Timer + Time.deltaTime, sec);
            if (_Timer >= sec)
            {
                // 終わったら次へ
                _Timer = 0;
                _Update = UpdateJump;
                SendEvent();
            }
        }

        /// <summary>
        /// Only the state is swapped; _Timer and _LoopCount are left as they are, so the delay
        /// counts on from the current timer value.
        /// </summary>
        void IReceiveMessage.OnReceive()
        {
            _Update = UpdateDelay;
        }
    }
}
