/*
 * Fires every non-null _Target once a Collider2D tagged _Tag has stayed in this object's 2D
 * trigger for _Sec seconds, counted from its most recent entry. Entering resets the timer, ensures
 * a Rigidbody2D exists and sets it to never sleep. Staying adds Time.deltaTime on each stay
 * callback. Leaving sets the body back to StartAwake and, when Once is off, rearms the trigger.
 * The three subscriptions share the rigid, timer and complete locals captured in Start.
 */
namespace LansaNo.App.Action.Event
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UniRx;
    using UniRx.Triggers;
    using KoganeUnityLib;
    using LansaNo.Core;
    //*********************************************
    // 長押しのイベント
    //*********************************************
    public class EventTriggerWait : MonoBehaviour
    {
        /// <summary>ターゲットのオブジェクトを判定する共通名称 </summary> 
        [SerializeField, HideInInspector]
        private string _Tag = "Player";

        /// <summary>実行アクションリスト</summary>
        [SerializeField]
        private List<GameObject> _Target;

        /// <summary>需要秒数</summary>
        [SerializeField]
        private float _Sec;

        /// <summary>一度のみ処理を行うかを判定する変数</summary> 
        [SerializeField]
        private bool Once = true;
        /// <summary>初期化</summary> 
        private void Start()
        {
            // 判定用のRigimbody
            Rigidbody2D rigid = null;

            // 経過時間のタイマー
            var timer = 0f;

            // 処理が完了したかどうか判定する値
            var complete = false;

            // 進入条件の判定　一度のみ
            this.OnTriggerEnter2DAsObservable()
                .Where(x => x.CompareTag(_Tag))
                .Where(_ => !complete)
                .Subscribe(x =>
                {
                    // Rigidbodyを持た無ければ付与
                    if (rigid == null)
                    {
                        // Rigidbodyを探し、無ければ新規作成
                        if (x.gameObject.HasComponent<Rigidbody2D>())
                        {
                            // The entering object's own Rigidbody2D is used when it has one. Only
                            // when it has none is a body taken from this object, or added to it,
                            // and that body is set to Kinematic.
                            rigid = x.gameObject.GetComponent<Rigidbody2D>();
                        }
                        else
                        {
                            // アタッチされていなければ付与
                            if (!this.HasComponent<Rigidbody2D>())
                            {
                                rigid = this.AddComponent<Rigidbody2D>();
                            }
                            else
                            {
                                // An existing body on this object is reused rather than adding a
                                // second one.
                                rigid = this.GetComponent<Rigidbody2D>();
                            }

                            // type
                            rigid.bodyType = RigidbodyType2D.Kinematic;
                        }
                    }

                    // 経過時間のリセット
                    timer = 0;

                    // スリープモードの設定
                    rigid.sleepMode = RigidbodySleepMode2D.NeverSleep;
                });

            // 滞在条件の判定　一度のみ
            this.OnTriggerStay2DAsObservable()
                .Where(x => x.CompareTag(_Tag))
                .Where(_ => rigid != null)
                .Where(_ => !complete)
                .Subscribe(_ =>
                {
                    // 経過時間の加算
                    timer += Time.deltaTime;

                    // 条件以上の処理
                    if (timer >= _Sec)
                    {
                        // Example: with _Sec 2 and stay callbacks 0.5 seconds apart, the fourth
                        // callback reaches 2.0 and fires. From then on, complete blocks both stay
                        // and entry handling until an exit with Once off clears it.
                        Debug.Log("Complete!");
                        complete = true;
                        _Target.ForEach(x => { x?.SendEvent(); });
                    }
                });

            // 離脱条件の判定
            this.OnTriggerExit2DAsObservable()
                .Where(x => x.CompareTag(_Tag))
                .Where(_ => rigid != null)
                .Subscribe(_ =>
                {
                    // スリープモードの設定
                    rigid.sleepMode = RigidbodySleepMode2D.StartAwake;
                    
                    // 一度のみでなければ判定をはずす
                    complete = (Once) ? complete : false;
                });
        }
    }
}
