/*
 * Deactivates the GameObject of a Collider2D tagged _Tag when it enters this object's 2D trigger,
 * or when it leaves, depending on _Type. Both subscriptions share one act delegate and one once
 * flag, so with Once set only the first deactivation happens. Nothing is subscribed when this
 * object has no Collider2D.
 */
namespace LansaNo.App.Action.Event
{
    using UnityEngine;
    using UniRx;
    using UniRx.Triggers;
    using KoganeUnityLib;
    using LansaNo.Core;
    using System;

    public class EventTriggerHidden : MonoBehaviour
    {
        /// <summary>種類の列挙体</summary> 
        public enum Type
        {
            Enter,  // 進入時
            Exit,   // 退去時
        }

        /// <summary>ターゲットのオブジェクトを判定する共通名称 </summary> 
        [SerializeField, HideInInspector]
        private string _Tag = "Player";

        /// <summary>挙動の種類</summary>
        [SerializeField]
        private Type _Type;

        /// <summary>一度のみ処理を行うかを判定する変数</summary> 
        [SerializeField]
        private bool Once = true;

        /// <summary>初期化</summary> 
        private void Start()
        {
            // Colliderがアタッチしているか判定を行い、アタッチされていなければ処理しない
            if (!this.HasComponent<Collider2D>()) return;

            // Subscriber
            var once = false;
            // obj is the other collider's GameObject, not this one, so the tagged object is the
            // one that gets hidden.
            Action<GameObject> act = (obj) =>
            {
                // ゲームオブジェクトを非アクティブ
                obj.gameObject.SetActive(false);

                // 一回のみならtrue代入
                if (Once) once = true;
            };
            // 進入時
            this.OnTriggerEnter2DAsObservable()
                .Where(_ => !once)
                .Where(_ => _Type.Equals(Type.Enter))
                .Where(x => x.CompareTag(_Tag))
                .Subscribe(x => act(x.gameObject));

            // 退却時
            this.OnTriggerExit2DAsObservable()
                .Where(_ => !once)
                .Where(_ => _Type.Equals(Type.Exit))
                .Where(x => x.CompareTag(_Tag))
                .Subscribe(x => act(x.gameObject));
        }
    }
}
