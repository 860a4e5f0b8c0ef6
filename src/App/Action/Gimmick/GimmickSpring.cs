/*
 * Launches a tagged body that enters this trigger. Entering records the body's Rigidbody2D and
 * fires the Animator trigger "IsPlay". OnJump, called from outside, zeroes that body's velocity
 * and adds _Force, so every launch has the same strength however fast the body arrived. OnFinished
 * sends one entry of _Actions per call, then wraps or breaks the spring after the last one.
 * Leaving clears the recorded body and can cap its speed first, so a jump that arrives after it
 * has left does nothing.
 */
using System.Linq;
using KoganeUnityLib;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    /// <summary>
    /// ギミック: バネ(上に向かって壁キックする
    ///           1回のジャンプ力は一定で、リピートジャンプはできないようにしている)
    /// </summary>
    public class GimmickSpring : MonoBehaviour
    {
        [SerializeField] private Vector2 _Force = Vector2.zero;
        [SerializeField, HideInInspector] private string _Tag = "Player";
        [SerializeField] private System.Collections.Generic.List<GameObject> _Actions;
        [SerializeField] private bool _IsInfinite = false;
        [SerializeField] private bool _IsLimits = false;
        /// <summary>
        /// Used only when _IsLimits is true. A body that leaves at or above this speed is set to
        /// move straight up at exactly this speed.
        /// </summary>
        [SerializeField, HideInInspector] private float _LimitSpeed;

        private Subject<Unit> _StreamJump = new Subject<Unit>();
        private Subject<Unit> _StreamFinished = new Subject<Unit>();

        private void Start()
        {
            var anim = this.GetComponent<Animator>();
            Rigidbody2D rigid = null;

            // "Tag" に設定した値と Collider2d のタグが一致したら、
            // Rigidbody2d を取得して、スプリングを伸ばす
            this.OnTriggerEnter2DAsObservable()
                .Where(x => x.CompareTag(_Tag))
                .Subscribe(x =>
                {
                    if (x.HasComponent<Rigidbody2D>() == true)
                    {
                        rigid = x.GetComponent<Rigidbody2D>();
                    }
                    else
                    {
                        rigid = x.GetComponentInChildren<Rigidbody2D>();
                    }
                    anim.SetTrigger("IsPlay");
                });

            // "Tag" に設定した値と Collider2d のタグが一致して離れたら、
            // 速度を制限して Rigidbody2d を手放す
            this.OnTriggerExit2DAsObservable()
                .Where(x => x.CompareTag(_Tag))
                .Where(x => rigid == x.GetComponentInChildren<Rigidbody2D>())
                .Subscribe(_ =>
                {
                    if (_IsLimits == true)
                    {
                        if (rigid.velocity.magnitude >= _LimitSpeed)
                        {
                            // Example: with a limit of 5, a body leaving at (3, 6), speed about
                            // 6.7, is set to (0, 5), and its sideways motion is dropped.
                            rigid.velocity = new Vector2(0.0f, _LimitSpeed);
                        }
                    }
                    rigid = null;
                });

            // Unity's bool conversion of the body is false when none is recorded or it was
            // destroyed, so such jumps are skipped.
            _StreamJump
                        .Where(_ => rigid == true)
                        .Subscribe(_ =>
                        {
                            rigid.velocity = Vector2.zero;
                            rigid.AddForce(_Force);
                        });

            // Index into _Actions, kept across calls. With 2 actions and _IsInfinite false, call 1
            // sends [0] and call 2 sends [1], which brings count to 2 and breaks the spring. Every
            // later call sends nothing and breaks it again. With an empty list the very first call
            // breaks it.
            var count = 0;
            _StreamFinished
                        .Subscribe(_ =>
                        {
                            if (count < _Actions.Count)
                            {
                                _Actions[count]?.SendEvent();
                            }
                            count++;
                            if (count >= _Actions.Count)
                            {
                                if (_IsInfinite == true)
                                {
                                    count = 0;
                                }
                                else
                                {
                                    // 壊れる
                                    anim.SetTrigger("IsBreak");
                                    // コライダーを無効にする(触られても何も起こらない)
                                    GetComponentsInChildren<Collider2D>().ToList().ForEach(x => x.enabled = false);
                                }
                            }
                        });
        }

        /// <summary>
        /// ジャンプのタイミングでコールする
        /// </summary>
        public void OnJump()
        {
            _StreamJump.OnNext(Unit.Default);
        }

        /// <summary>
        /// ジャンプのモーションが落ちるタイミングでコールする
        /// </summary>
        public void OnFinished()
        {
            _StreamFinished.OnNext(Unit.Default);
        }
    }
}
